/*
 * Marks input tool kinds as bit flags, so they can be combined, with All covering all four.
 */
namespace Pelbevio.InTouch.XForms.Utils.Effects.Touch
{
    using System;

    [Flags]
    public enum ToolTypes
    {
        None = 0,
        Finger = 1 << 1,
        Stylus = 1 << 2,
        Eraser = 1 << 3,
        Mouse = 1 << 4,
        All = Finger | Stylus | Eraser | Mouse,
    }
}
