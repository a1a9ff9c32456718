/*
 * Startable task that exposes an offline flag and debug text and raises ConnectivityStateChanged
 * with an IsOffline value.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public interface INetworkState : IStartableTask
    {
        event EventHandler<ConnectivityStateChangedEventArgs> ConnectivityStateChanged;

        string DebugInfo { get; }

        bool IsOffline { get; }
    }
}
