/*
 * Event data for IGpsHandler.GpsStateChanged, holding the GPS state passed to the constructor.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public sealed class GpsStateChangedEventArgs : EventArgs
    {
        public GpsStateChangedEventArgs(GpsState gpsState)
        {
            this.GpsState = gpsState;
        }

        public GpsState GpsState { get; }
    }
}
