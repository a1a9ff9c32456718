using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Raised by <see cref="IOrderable"/> when an item has moved; indexes are positions before the move.
    /// </summary>
    public class OrderChangedEventArgs : EventArgs
    {
        public OrderChangedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; }

        public int NewIndex { get; }
    }
}
