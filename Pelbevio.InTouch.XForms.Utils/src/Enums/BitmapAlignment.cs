/*
 * Lists where a bitmap sits along an axis: start, center or end.
 */
namespace Pelbevio.InTouch.XForms.Utils.Enums
{
    public enum BitmapAlignment
    {
        Start,
        Center,
        End,
    }
}
