/*
 * Event data for INetworkState.ConnectivityStateChanged, carrying the offline flag passed to the
 * constructor.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public sealed class ConnectivityStateChangedEventArgs : EventArgs
    {
        public ConnectivityStateChangedEventArgs(bool isOffline)
        {
            this.IsOffline = isOffline;
        }

        public bool IsOffline { get; }
    }
}
