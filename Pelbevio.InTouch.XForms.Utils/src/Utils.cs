/*
 * Offers a static Init method whose body does nothing.
 */
namespace Pelbevio.InTouch.XForms.Utils
{
    public static class Utils
    {
        public static void Init()
        {
        }
    }
}
