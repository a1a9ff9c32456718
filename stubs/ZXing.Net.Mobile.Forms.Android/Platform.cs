// Stand-in for ZXing.Net.Mobile.Forms' Android platform: Init registers the scanner view's renderer there;
// the host renders nothing, so there is nothing to register.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
