/*
 * Event data for IGpsHandler.PositionChanged; the position is stored without a null check.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public sealed class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(IGpsPosition position)
        {
            this.Position = position;
        }

        public IGpsPosition Position { get; }
    }
}
