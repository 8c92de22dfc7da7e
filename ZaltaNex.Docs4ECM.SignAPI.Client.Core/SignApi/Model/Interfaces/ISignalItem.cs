/*
 * Memberless marker interface, implemented by the item types sent through StaticUiChannel.
 */
namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.SignApi.Model.Interfaces
{
    public interface ISignalItem
    {
    }
}
