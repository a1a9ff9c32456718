/*
 * Lists detected shape kinds: unknown, circle, quadrilateral and triangle.
 */
namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    public enum Shape
    {
        Unknown,
        Circle,
        Quadrilateral,
        Triangle,
    }
}
