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
    }
}
