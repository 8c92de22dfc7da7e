/*
 * Gives each ISignalItem type its own process-wide unbounded channel, shared by every caller of
 * that type.
 */
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.SignApi.Model.Interfaces;
using System.Threading.Channels;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.SignApi.Util
{
    public static class StaticUiChannel<T> where T : ISignalItem
    {
        public static readonly Channel<T> channel = Channel.CreateUnbounded<T>();
    }
}
