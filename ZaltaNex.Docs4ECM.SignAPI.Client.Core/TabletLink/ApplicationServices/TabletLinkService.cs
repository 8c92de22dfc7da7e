/*
 * Builds a pairing identifier from the machine's network adapter and renders it as a barcode
 * image, or as an HTML page that embeds that image. GetSystemUniqueIdentifier supplies the value
 * for the DTO and for every barcode. GetBarcodeImage maps the type and format strings through
 * SetBarcodeType and SetContentType, then chooses a raster or SVG writer by the runtime type of
 * the returned format object. GetBarcodeHtml resolves a localization JSON file under the
 * application base directory, calls GetBarcodeImage with its defaults and inlines the bytes as a
 * base64 data URI. The only instance state is the content root path set in the constructor.
 */
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces;
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.Dto;
using ZaltaNex.Docs4ECM.SignAPI.Client.Common.Util;
using DeviceId.Components;
using log4net;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ZXing;
using ZXing.Rendering;
using ZXing.Common;
using System.Linq;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices
{
  public class TabletLinkService : ITabletLinkService
  {
    /// <summary>
    /// Logger named after the declaring class, shared by all instances and by the static helpers.
    /// </summary>
    internal static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private string _contentRootPath;

    /// <summary>
    /// TabletLinkService builder
    /// </summary>
    public TabletLinkService()
    {
      // Localization files are looked up under this base directory, so the Localization folder
      // must sit next to the binaries.
      _contentRootPath = AppContext.BaseDirectory;
    }

    /// <summary>
    /// Get system unique identifier
    /// </summary>
    /// <returns>System unique identifier</returns>
    public async Task<IdentifierDto> GetSystemIdentifier()
    {
      string _logTitle = "TabletLinkService. GetSystemIdentifier";

      Log.Info(_logTitle + " -> Start.");

      IdentifierDto identifierDto = new IdentifierDto();

      // Throws from GetSystemUniqueIdentifier when no adapter value is found; the method has no
      // awaits and runs synchronously.
      identifierDto.Identifier = GetSystemUniqueIdentifier();

      Log.Info(_logTitle + " -> End.");

      return identifierDto;
    }

    /// <summary>
    /// Get barcode image. Format
    /// </summary>
    /// <param name="type">Supported type (pdf417, code39, code128). Default: qrcode</param>
    /// <param name="format">Supported format (jpg, png, gif, svg). Default: png</param>
    /// <returns>Barcode image. Format</returns>
    public async Task<(byte[] image, string contentType)> GetBarcodeImage(string type = null, string format = null)
    {
      string _logTitle = "TabletLinkService. GetBarcodeImage";

      Log.Info(_logTitle + " -> Start.");
      Log.Info(_logTitle + " -> type '" + (string.IsNullOrEmpty(type) ? "EMPTY" : type) + "'.");
      Log.Info(_logTitle + " -> format '" + (string.IsNullOrEmpty(format) ? "EMPTY" : format) + "'.");

      // The defaults are a 300x300 square with no margin, which suits the default QR code.
      int height = 300;
      int width = 300;
      int margin = 0;

      Log.Info(_logTitle + " -> SetBarcodeType Start");
      BarcodeFormat barcodeFormat = SetBarcodeType(type);
      Log.Info(_logTitle + " -> SetBarcodeType End");

      Log.Info(string.Format("{0} -> BarcodeFormat set to: '{1}'", _logTitle, barcodeFormat));

      // PDF417 and Code 128 get a wide, short canvas: 300*0.5 = 150 high, 300*1.5 = 450 wide, with
      // a 20-pixel margin; Code 39 keeps the 300x300 square with no margin.
      if (barcodeFormat == BarcodeFormat.CODE_128 ||
         barcodeFormat == BarcodeFormat.PDF_417)
      {
        height = (int)(height * 0.5);
        width = (int)(width * 1.5);
        margin = 20;
      }

      Log.Info(_logTitle + " -> SetContentType Start");
      (string imageContentType, object imageFormatValue) = SetContentType(format);
      Log.Info(_logTitle + " -> SetContentType End");

      Log.Info(string.Format("{0} -> Width set to: '{1}'", _logTitle, width));
      Log.Info(string.Format("{0} -> Height set to: '{1}'", _logTitle, height));
      Log.Info(string.Format("{0} -> Margin set to: '{1}'", _logTitle, margin));
      Log.Info(_logTitle + " -> Image format set to: '" + imageContentType + "'");

      // SetContentType returns either an ImageFormat or an SvgImage, and this type test selects
      // the writer; the final throw is reached only if neither matches.
      if(imageFormatValue is ImageFormat)
      {
        // PureBarcode keeps the encoded text from being drawn under the symbol.
        BarcodeWriter barcode = new BarcodeWriter();
        barcode.Format = barcodeFormat;
        barcode.Options = new EncodingOptions
        {
          Height = height,
          Width = width,
          Margin = margin,
          PureBarcode = true
        };

        Log.Info(_logTitle + " -> BarodeWriter Write Start");
        using Bitmap writeBitmap = barcode.Write(GetSystemUniqueIdentifier());
        Log.Info(_logTitle + " -> BarodeWriter Write End");

        Log.Info(_logTitle + " -> ImageToBytes Start");
        byte[] imageBytes = ImageToBytes(writeBitmap, imageFormatValue as ImageFormat);
        Log.Info(_logTitle + " -> ImageToBytes End");

        Log.Info(_logTitle + " -> imageBytes: " + (imageBytes.Length > 0 ? "BYTES PROVIDED" : "NO CONTENT"));
        Log.Info(_logTitle + " -> End.");
        return (imageBytes, imageContentType);
      }
      else if(imageFormatValue is SvgRenderer.SvgImage)
      {
        // SVG output always uses a 20-pixel margin, overriding the zero margin QR and Code 39
        // would otherwise get.
        margin = 20;
        Log.Info(string.Format("{0} -> Margin set to: '{1}'", _logTitle, margin));

        BarcodeWriterSvg barcode = new BarcodeWriterSvg();
        barcode.Format = barcodeFormat;
        barcode.Options = new EncodingOptions
        {
          Height = height,
          Width = width,
          Margin = margin,
          PureBarcode = true
        };

        Log.Info(_logTitle + " -> BarcodeWriterSvg Write Start");
        SvgRenderer.SvgImage svg = barcode.Write(GetSystemUniqueIdentifier());
        Log.Info(_logTitle + " -> BarcodeWriterSvg Write End");

        // The SVG markup text is returned as UTF-8 bytes rather than raster data.
        byte[] imageBytes = Encoding.UTF8.GetBytes(svg.Content);

        Log.Info(_logTitle + " -> imageBytes: " + (imageBytes.Length > 0 ? "BYTES PROVIDED" : "NO CONTENT"));
        Log.Info(_logTitle + " -> End.");
        return (imageBytes, imageContentType);
      }

      Log.Error("Unsupported image format");

      throw new Exception("Unsupported image format");
    }

    /// <summary>
    /// Get the localized HTML pairing page with the barcode image
    /// </summary>
    /// <param name="lng">Chosen localization</param>
    /// <param name="lngHeader">Request language header accept-language es: it-IT, it; q=0.9, en-GB; q=0.8, en; q=0.7,en-US; q=0.6</param>
    /// <returns>HTML page</returns>
    public async Task<string> GetBarcodeHtml(string lng = null, string lngHeader = null)
    {
      string _logTitle = "TabletLinkService. GetBarcodeHtml";

      Log.Info(_logTitle + " -> Start.");
      Log.Info(_logTitle + " -> lng '" + (string.IsNullOrEmpty(lng) ? "EMPTY" : lng) + "'.");
      Log.Info(_logTitle + " -> lngHeader '" + (string.IsNullOrEmpty(lngHeader) ? "EMPTY" : lngHeader) + "'.");

      string lngFolder = Path.Combine(_contentRootPath, "Localization");

      // Any regional English tag collapses to the single en.json file.
      if (!string.IsNullOrEmpty(lng) && lng.StartsWith("en-"))
      {
        lng = "en";
      }

      string lngFilePath = null;

      if (!string.IsNullOrEmpty(lng))
      {
        // Path.GetFileName keeps only the last path segment of lng, so a value like ../x resolves
        // to x.json inside the Localization folder.
        lngFilePath = Path.Combine(lngFolder, Path.GetFileName(lng) + ".json");
      }

      // The header fallback runs when lng is empty or its file is absent; File.Exists(null) is
      // false, so the null path also lands here.
      if (!File.Exists(lngFilePath) || string.IsNullOrEmpty(lng))
      {
        // Entries are ordered by q-value, a missing q counting as 1; "it-IT, it;q=0.9, en;q=0.8"
        // tries it-IT.json, then it.json, then en.json. OrderByDescending is stable, so ties keep
        // header order.
        var acceptLanguageList = lngHeader?.Split(',')
            .Select(StringWithQualityHeaderValue.Parse)
            .OrderByDescending(s => s.Quality ?? 1);

        // en.json stays the result when no header entry matches or the header is absent.
        lngFilePath = Path.Combine(lngFolder, "en.json");

        if (acceptLanguageList != null)
        {
          foreach (var item in acceptLanguageList)
          {
            // A regional English entry stops the search at en.json even if a lower-ranked language
            // has a file.
            if(item.Value.StartsWith("en-"))
            {
              lngFilePath = Path.Combine(lngFolder, "en.json");
              break;
            }
            else
            {
              // Other entries are used verbatim as file names, so it-IT looks for it-IT.json.
              string itemFilePath = Path.Combine(lngFolder, item.Value + ".json");
              if (File.Exists(itemFilePath))
              {
                lngFilePath = itemFilePath;
                break;
              }
            }
          }
        }
      }

      Log.Info(_logTitle + " -> GetBarcodeImage start.");
      (byte[] imageBytes, string imageContentType) = await GetBarcodeImage();
      Log.Info(_logTitle + " -> GetBarcodeImage end.");

      Log.Info(_logTitle + " -> Load localization file: '" + lngFilePath + "'");
      var localizationValues = JsonHelper.GetKeyValuePairs(lngFilePath);
      Log.Info(_logTitle + " -> localization loaded");

      Log.Info(_logTitle + " -> write HTML start");
      StringBuilder sb = new StringBuilder();

      sb.Append("<!DOCTYPE html><head><meta charset=\"utf-8\"/></head><body>");
      sb.Append("<div>");
      // The chosen file is expected to supply PairingInfoText; its value is appended unescaped, so
      // it can carry markup.
      sb.Append(localizationValues["PairingInfoText"]);
      // The image is inlined as a data URI, e.g. data:image/png;base64,..., so the page needs no
      // second request.
      sb.Append("<center><img src=\"data:");
      sb.Append(imageContentType);
      sb.Append(";base64,");
      sb.Append(Convert.ToBase64String(imageBytes));
      sb.Append("\"></center></div></body></html>");

      Log.Info(_logTitle + " -> write HTML end");

      Log.Info(_logTitle + " -> End.");
      return sb.ToString();
    }

    private static string GetSystemUniqueIdentifier()
    {
      string _logTitle = "TabletLinkService. GetSystemUniqueIdentifier";

      Log.Info(_logTitle + " -> Start.");
      string strMac = new NetworkAdapterDeviceIdComponent(true, true)?.GetValue(); // try to get a physical non wireless network adapter

      if (string.IsNullOrEmpty(strMac))
      {
        strMac = new NetworkAdapterDeviceIdComponent(false, false)?.GetValue(); // try to get any network adapter if no physical non wireless one is found

        if (string.IsNullOrEmpty(strMac))
        {
          Log.Info(_logTitle + " -> Non physical or wireless MAC Address exists.");
        }
      }
      else
      {
        Log.Info(_logTitle + " -> Physical non wireless MAC Address exists.");
      }

      // When both lookups come back empty no identifier can be built, so callers get an exception
      // instead of an empty barcode.
      if (string.IsNullOrEmpty(strMac))
      {
        Log.Error(_logTitle + " -> Network adapter not found.");
        throw new Exception("Network adapter not found.");
      }

      // The value may hold several comma-separated entries; only the first is returned, so "A,B"
      // yields "A".
      String[] strCollection = strMac.Split(',');

      Log.Info(_logTitle + " -> End.");

      return strCollection[0];
    }

    private static byte[] ImageToBytes(Image img, ImageFormat imageFormat)
    {
      // ToArray copies the encoded bytes out before the stream is disposed.
      using (MemoryStream ms = new MemoryStream())
      {
        img.Save(ms, imageFormat);
        return ms.ToArray();
      }
    }

    private BarcodeFormat SetBarcodeType(string type)
    {
      // Matching ignores case, so "Code128" gives CODE_128; empty or unknown types such as "ean13"
      // fall back to QR_CODE.
      if (string.IsNullOrEmpty(type))
      {
        return BarcodeFormat.QR_CODE;
      }

      if (type.Equals("pdf417", StringComparison.InvariantCultureIgnoreCase))
      {
        return BarcodeFormat.PDF_417;
      }

      if (type.Equals("code39", StringComparison.InvariantCultureIgnoreCase))
      {
        return BarcodeFormat.CODE_39;
      }

      if (type.Equals("code128", StringComparison.InvariantCultureIgnoreCase))
      {
        return BarcodeFormat.CODE_128;
      }

      return BarcodeFormat.QR_CODE;
    }

    private (string contentType, object format) SetContentType(string format)
    {
      // Empty or unknown formats fall back to PNG; only the exact spelling "jpg" selects JPEG, so
      // "jpeg" yields PNG.
      if (string.IsNullOrEmpty(format))
      {
        return ("image/png", ImageFormat.Png);
      }

      if (format.Equals("jpg", StringComparison.InvariantCultureIgnoreCase))
      {
        return ("image/jpeg", ImageFormat.Jpeg);
      }

      if (format.Equals("gif", StringComparison.InvariantCultureIgnoreCase))
      {
        return ("image/gif", ImageFormat.Gif);
      }

      if (format.Equals("svg", StringComparison.InvariantCultureIgnoreCase))
      {
        // The new empty SvgImage only marks the SVG branch for GetBarcodeImage; its content is
        // never read.
        return ("image/svg+xml", new SvgRenderer.SvgImage());
      }

      return ("image/png", ImageFormat.Png);
    }
  }
}
