/*
 * Lists the drawing states: none, paint and erase.
 */
namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    public enum DrawMode
    {
        None,
        Paint,
        Erase,
    }
}
