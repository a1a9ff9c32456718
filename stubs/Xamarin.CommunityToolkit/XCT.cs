// Stand-in for Xamarin.CommunityToolkit (not served here): its initialisation, which the Android head
// calls only so that the toolkit is linked in.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
