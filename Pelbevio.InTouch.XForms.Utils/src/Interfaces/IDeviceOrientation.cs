/*
 * Exposes device orientation, window and screen dimensions, and an event that is raised when the
 * orientation changes.
 */
namespace Pelbevio.InTouch.XForms.Utils.Interfaces
{
    using System;
    using Pelbevio.InTouch.XForms.Utils.Enums;

    public interface IDeviceOrientation
    {
        event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        double Width { get; }

        double Height { get; }

        double ScreenWidth { get; }

        double ScreenHeight { get; }

        Orientation CurrentOrientation { get; }

    }
}
