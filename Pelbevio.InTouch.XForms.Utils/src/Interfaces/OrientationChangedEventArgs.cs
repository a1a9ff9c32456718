/*
 * Mutable event arguments for an orientation change: the Orientation value, integer Width and
 * Height, and the RealScreenSizeOrientationChange flag.
 */
using System;
using Pelbevio.InTouch.XForms.Utils.Enums;

namespace Pelbevio.InTouch.XForms.Utils.Interfaces
{
    public sealed class OrientationChangedEventArgs : EventArgs
    {
        public Orientation Orientation { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public bool RealScreenSizeOrientationChange { get; set; }
    }
}
