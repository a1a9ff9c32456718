/*
 * Applies one of the Theme values, light or dark.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IPlatformThemeUtils
    {
        void ApplyTheme(Theme theme);
    }
}
