/*
 * Carries one presentation station to handlers. The station is fixed at construction, and the
 * class is the base of StationStatusEventArgs.
 */
using Pelbevio.InTouch.Contracts.Presentation;
using System;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public class StationEventArgs : EventArgs
    {
        public StationEventArgs(IPresentationStation station)
        {
            this.Station = station;
        }

        public IPresentationStation Station { get; private set; }
    }
}
