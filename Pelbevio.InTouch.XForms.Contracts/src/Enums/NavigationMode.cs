/*
 * Travel mode for INavigationApplication.OpenNavigationApplication, where Driving, the only value,
 * is also the default.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum NavigationMode
    {
        Driving,
    }
}
