/*
 * Registers the web host's services, which are controllers, an any-origin CORS policy and a
 * transient tablet-link service. It then builds the request pipeline of routing, CORS and
 * controller endpoints.
 */
namespace ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink
{
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.DependencyInjection;
    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces;
    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices;

    /// <summary>
    /// Web host start-up: the web host has its own container, apart from the app host's.
    /// </summary>
    public class Startup
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();
            services.AddCors(options => options.AddPolicy("CorsPolicy", builder => builder.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));
            // Transient, so each resolution creates a new TabletLinkService.
            services.AddTransient<ITabletLinkService, TabletLinkService>();
        }

        public void Configure(IApplicationBuilder app)
        {
            app.UseRouting();
            // UseCors sits between UseRouting and UseEndpoints so the CORS middleware sees the
            // matched endpoint's metadata before the endpoint runs.
            app.UseCors();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
