// Stand-in for Xamarin.Essentials' Android Platform class: it keeps the activity and application context
// that the app hands over. Permission requests are not made through this build's Essentials (the reference
// build throws for them), so no request waits for the results the activity forwards.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static Context AppContext { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
            AppContext = activity.ApplicationContext;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
