/*
 * Calls the tablet-link identifier API through the fixture's client. One fixture host is shared by
 * every test in this class. The tests check that the identifier comes back as JSON with an
 * any-origin CORS header, and that the barcode endpoint returns GIF or SVG images of the requested
 * symbology. They also check that the pairing page is localized from the lng query or
 * Accept-Language, falling back to English, and embeds a base64 PNG.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using ZXing;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Tests
{
    public class TabletLinkApiTests : IClassFixture<WebHostFixture>
    {
        private readonly HttpClient _client;

        public TabletLinkApiTests(WebHostFixture fixture)
        {
            _client = fixture.Client;
        }

        /// <summary>
        /// Sends a GET to the base address itself, with an Origin header so a CORS response is
        /// produced. It asserts status 200 and a single '*' allow-origin value, then returns the
        /// JSON 'identifier' string.
        /// </summary>
        private async Task<string> GetIdentifier()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "");
            request.Headers.Add("Origin", "http://tablet.example");
            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("*", Assert.Single(response.Headers.GetValues("Access-Control-Allow-Origin")));
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            return json.RootElement.GetProperty("identifier").GetString();
        }

        [Fact]
        public async Task IdentifierIsServedWithCors()
        {
            Assert.False(string.IsNullOrEmpty(await GetIdentifier()));
        }

        [Fact]
        public async Task BarcodeEncodesTheIdentifierInTheAskedFormat()
        {
            // The GIF is decoded with ZXing, limited to PDF417, and must equal an identifier
            // fetched afterwards, so the identifier has to stay the same across requests.
            var gif = await _client.GetAsync("barcode?type=pdf417&format=gif");
            Assert.Equal("image/gif", gif.Content.Headers.ContentType.MediaType);
            using var bitmap = new Bitmap(await gif.Content.ReadAsStreamAsync());
            var reader = new BarcodeReader();
            reader.Options.PossibleFormats = new[] { BarcodeFormat.PDF_417 };
            Assert.Equal(await GetIdentifier(), reader.Decode(bitmap)?.Text);

            var svg = await _client.GetAsync("barcode?type=code128&format=svg");
            Assert.Equal("image/svg+xml", svg.Content.Headers.ContentType.MediaType);
            Assert.Contains("<svg", await svg.Content.ReadAsStringAsync());
        }

        private const string English = "Scan this barcode with the tablet to pair it with this computer.";
        private const string Italian = "Scansiona questo codice a barre con il tablet per associarlo a questo computer.";

        /// <summary>
        /// The rows cover an explicit lng, a path-like lng that gives English, and Accept-Language
        /// lists. For example, 'fr-FR, it;q=0.9' gives Italian, 'en-GB, it' gives English, and
        /// French alone gives English.
        /// </summary>
        [Theory]
        [InlineData("dlg?lng=it", null, Italian)]
        [InlineData("dlg?lng=../appsettings", null, English)]
        [InlineData("dlg", "fr-FR, it;q=0.9, en;q=0.8", Italian)]
        [InlineData("dlg", "en-GB, it;q=0.9", English)]
        [InlineData("dlg", "fr-FR,fr;q=0.9", English)]
        public async Task PairingPageIsLocalized(string url, string acceptLanguage, string text)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (acceptLanguage != null)
            {
                request.Headers.Add("Accept-Language", acceptLanguage);
            }
            var response = await _client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string page = await response.Content.ReadAsStringAsync();
            Assert.Contains("<div>" + text + "<center>", page);
            // Takes the base64 text from the img data-URI prefix up to the next double quote,
            // decodes it, and checks that the first four bytes are the PNG signature.
            string prefix = "<img src=\"data:image/png;base64,";
            int start = page.IndexOf(prefix) + prefix.Length;
            byte[] png = Convert.FromBase64String(page.Substring(start, page.IndexOf('"', start) - start));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
        }
    }
}
