/*
 * Declares the asynchronous calls a tablet link client offers: reading a system identifier,
 * fetching a barcode image as bytes with its content type, and getting barcode HTML.
 */
using System.Threading.Tasks;
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.Dto;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.ApplicationServices.Interfaces
{
    public interface ITabletLinkService
    {
        Task<IdentifierDto> GetSystemIdentifier();

        Task<(byte[] image, string contentType)> GetBarcodeImage(string type = null, string format = null);

        Task<string> GetBarcodeHtml(string lng = null, string lngHeader = null);
    }
}
