/*
 * Light comes first and so is the default value of Theme.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public enum Theme
    {
        Light,
        Dark,
    }
}
