using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The GPS as the M4A app uses it: opened once, then positions and state changes arrive as events.
    /// </summary>
    public interface IGps
    {
        event EventHandler<LocationChangedEventArgs> LocationChanged;

        event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;

        bool Opened { get; }

        /// <summary>
        /// The last position fix, or null before the first one.
        /// </summary>
        IGpsPosition Location { get; }

        GpsState GpsState { get; }

        TimeSpan UpdateInterval { get; set; }

        void Open();

        void Close();
    }
}
