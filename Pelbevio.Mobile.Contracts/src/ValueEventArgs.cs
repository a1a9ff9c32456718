/*
 * Generic event data that wraps a single value of type T, set once in the constructor.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public sealed class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; }
    }
}
