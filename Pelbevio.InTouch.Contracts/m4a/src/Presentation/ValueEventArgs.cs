using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// An interaction's event with one value (a checklist's completeness, a weight, a number).
    /// </summary>
    public sealed class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; }
    }
}
