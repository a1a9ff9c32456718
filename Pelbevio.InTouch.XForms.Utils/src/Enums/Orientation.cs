/*
 * Lists device orientations, with several alias names sharing the values of the left and right
 * landscape entries.
 */
namespace Pelbevio.InTouch.XForms.Utils.Enums
{
    public enum Orientation
    {
        Undefined,
        LandscapeLeft,
        LandscapeRight,
        Portrait,
        PortraitUpsideDown,
        Landscape = LandscapeLeft,
        FlippedLandscape = LandscapeRight,
        LandscapeFlipped = LandscapeRight,
    }
}
