/*
 * Lists bitmap scaling modes, where each Aspect name shares its Uniform counterpart's value.
 */
namespace Pelbevio.InTouch.XForms.Utils.Enums
{
    public enum BitmapStretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill,
        AspectFit = Uniform,
        AspectFill = UniformToFill,
    }
}
