namespace ZaltaNex.Docs4ECM.SignAPI.Client.TabletLink.Controllers
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Threading.Tasks;

    using log4net;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Mvc;
    using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces;

    /// <summary>
    /// API Controller for TabletLink operations.
    /// </summary>
    [Route("[controller]/api/v1/system/")]
    [ApiController]
    [EnableCors("CorsPolicy")]
    public class TabletLinkController : ControllerBase
    {
        /// <summary>
        /// The [controller] token drops the Controller suffix, so the routes are
        /// TabletLink/api/v1/system/identifier/, TabletLink/api/v1/system/identifier/barcode and
        /// TabletLink/api/v1/system/identifier/dlg.
        /// </summary>
        internal static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ITabletLinkService _tabletLinkService;

        public TabletLinkController(
            ITabletLinkService tabletLinkService,
            IWebHostEnvironment webHostEnvironment)
        {
            _tabletLinkService = tabletLinkService;
        }

        /// <summary>
        /// Get SystemIdentifier.
        /// </summary>
        /// <returns>Result of the operation</returns>
        [HttpGet]
        [Route("identifier/", Name = "GetSystemIdentifier")]
        public async Task<IActionResult> GetSystemIdentifier()
        {
            string logPrefix = $"{nameof(TabletLinkController)}. {nameof(this.GetSystemIdentifier)}";
            // The stopwatch is stopped in finally, so the duration is logged for both the success
            // and the error response.
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                Log.Info(logPrefix + " -> Start.");
                var result = await _tabletLinkService.GetSystemIdentifier();
                return this.Ok(result);
            }
            catch (Exception ex)
            {
                Log.Error(logPrefix + $" -> Exception.", ex);
                // Any exception becomes a 500 whose body is the exception message.
                return this.StatusCode(500, ex.Message);
            }
            finally
            {
                sw.Stop();
                Log.Info($"{logPrefix} -> End, Duration: '{sw.Elapsed}'.");
            }
        }

        /// <summary>
        /// Get Barcode image.
        /// </summary>
        /// <returns>Result of the operation</returns>
        [HttpGet]
        [Route("identifier/barcode", Name = "GetBarcodeImage")]
        public async Task<IActionResult> GetBarcodeImage([FromQuery(Name = "type")] string type, [FromQuery(Name = "format")] string format)
        {
            string logPrefix = $"{nameof(TabletLinkController)}. {nameof(this.GetBarcodeImage)}";
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                Log.Info(logPrefix + " -> Start.");
                // Null and empty values are logged as EMPTY but passed to the service unchanged.
                Log.Info(logPrefix + $" -> type '" + (string.IsNullOrEmpty(type) ? "EMPTY" : type ) + "'.");
                Log.Info(logPrefix + $" -> format '" + (string.IsNullOrEmpty(format) ? "EMPTY" : format) + "'.");
                var (content, contentType) = await _tabletLinkService.GetBarcodeImage(type, format);
                // The media type is whatever the service returns alongside the bytes.
                return File(content, contentType);
            }
            catch (Exception ex)
            {
                Log.Error(logPrefix + $" -> Exception.", ex);
                return this.StatusCode(500, ex.Message);
            }
            finally
            {
                sw.Stop();
                Log.Info($"{logPrefix} -> End, Duration: '{sw.Elapsed}'.");
            }
        }

        /// <summary>
        /// Get barcode html.
        /// </summary>
        /// <returns>Result of the operation</returns>
        [HttpGet]
        [Route("identifier/dlg", Name = "GetBarcodeHtml")]
        public async Task<IActionResult> GetBarcodeHtml([FromQuery(Name = "lng")] string lng, [FromHeader(Name = "Accept-Language")] string lngHeader)
        {
            string logPrefix = $"{nameof(TabletLinkController)}. {nameof(this.GetBarcodeHtml)}";
            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                Log.Info(logPrefix + " -> Start.");
                Log.Info(logPrefix + " -> lng '" + (string.IsNullOrEmpty(lng) ? "EMPTY" : lng) + "'.");
                Log.Info(logPrefix + " -> lngHeader '" + (string.IsNullOrEmpty(lngHeader) ? "EMPTY" : lngHeader) + "'.");
                // Both the lng query value and the Accept-Language header go to the service; this
                // action does not pick between them.
                var content = await _tabletLinkService.GetBarcodeHtml(lng, lngHeader);

                // Built directly so the service's string is sent as-is with status 200 and
                // text/html.
                return new ContentResult
                {
                    ContentType = "text/html",
                    StatusCode = 200,
                    Content = content
                };
            }
            catch (Exception ex)
            {
                Log.Error(logPrefix + $" -> Exception.", ex);
                return this.StatusCode(500, ex.Message);
            }
            finally
            {
                sw.Stop();
                Log.Info($"{logPrefix} -> End, Duration: '{sw.Elapsed}'.");
            }
        }
    }
}
