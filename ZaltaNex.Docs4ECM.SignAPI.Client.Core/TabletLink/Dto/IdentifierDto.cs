/*
 * Carries the single identifier string returned by GetSystemIdentifier.
 */
namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.TabletLink.Dto
{
    public class IdentifierDto
    {
        public string Identifier { get; set; }
    }
}
