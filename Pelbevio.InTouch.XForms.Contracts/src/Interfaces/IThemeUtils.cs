/*
 * Applies the light or dark Theme; it has the same shape as IPlatformThemeUtils.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IThemeUtils
    {
        void ApplyTheme(Theme theme);
    }
}
