using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Carries the new position fix of the GPS.
    /// </summary>
    public sealed class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(IGpsPosition position)
        {
            this.Position = position;
        }

        public IGpsPosition Position { get; }
    }
}
