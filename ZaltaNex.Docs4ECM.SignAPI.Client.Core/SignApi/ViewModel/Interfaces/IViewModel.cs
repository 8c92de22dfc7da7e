/*
 * Lets view models report web host connect or disconnect changes through one event.
 */
using System;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Core.SignApi.ViewModel.Interfaces
{
    public interface IViewModel
    {
        event EventHandler<WebHostStatus> WebHost;
    }
    
    public enum WebHostStatus { Connect, Disconnect }
}
