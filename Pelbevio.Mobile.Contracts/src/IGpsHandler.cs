/*
 * Events for new positions and GPS state changes, shared by IGps and IPositionListener.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public interface IGpsHandler
    {
        event EventHandler<PositionChangedEventArgs> PositionChanged;

        event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;
    }
}
