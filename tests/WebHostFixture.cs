/*
 * Starts a Kestrel host with the tray app's Startup on a loopback port that the operating system
 * chooses. It exposes an HttpClient based at the identifier API route. Dispose releases the
 * client, then the host.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Tests
{
    /// <summary>
    /// The tray app's Startup hosted in Kestrel on a free loopback port.
    /// </summary>
    public class WebHostFixture : IDisposable
    {
        private readonly IHost _host;

        public HttpClient Client { get; }

        public WebHostFixture()
        {
            _host = new HostBuilder()
                .ConfigureWebHost(webBuilder => webBuilder.UseKestrel().UseUrls("http://127.0.0.1:0").UseStartup<Startup>())
                .Build();
            _host.Start();
            // Port 0 is only resolved once the server has started, so the bound address is read
            // from IServerAddressesFeature after Start.
            var address = _host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            // The trailing slash makes relative paths such as 'barcode' and 'dlg' resolve under
            // identifier/ instead of replacing that last segment.
            Client = new HttpClient { BaseAddress = new Uri(address + "/TabletLink/api/v1/system/identifier/") };
        }

        public void Dispose()
        {
            Client.Dispose();
            _host.Dispose();
        }
    }
}
