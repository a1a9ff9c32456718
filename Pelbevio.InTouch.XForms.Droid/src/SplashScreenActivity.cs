using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.XForms.Droid.Platform;
using System;
using Android.Content.PM;
using System.Linq;

namespace Pelbevio.InTouch.XForms.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack. The SEND filter lets other apps launch the
    /// app with login extras.
    /// </summary>
    [Activity(
        Label = "@string/application_label",
        Theme = "@style/MainTheme.Splash",
        MainLauncher = true,
        Exported = true,
        NoHistory = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout,
        LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { "android.intent.action.SEND" }, DataMimeType = "text/plain", Categories = new[] { "android.intent.category.DEFAULT" })]
    internal  sealed class SplashScreenActivity : AppCompatActivity
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SplashScreenActivity));

        #region OnBackPressed
        /// <summary>
        ///     Called when the hardware back key is pressed, this is disabled on the splash screen.
        /// </summary>
        [Obsolete("deprecated")]
        public override void OnBackPressed()
        {
        }
        #endregion

        #region OnCreate
        /// <summary>
        ///     Called when the activity is first created.
        /// </summary>
        /// <param name="savedInstanceState">
        ///     If the activity is being re-initialized after previously shutting down then this holds the data  that it most
        ///     recently supplied in the activity OnSaveInstanceState(Bundle) otherwise it is null.
        /// </param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                log.Debug(string.Format("Saved bundle {0}", savedInstanceState));

                var startIntent = new Intent("Start", null, Application.Context, typeof(InTouchService));
                // From API 26, starting a service from the background requires
                // StartForegroundService. The service must then promote itself to the foreground
                // promptly.
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    Application.Context.StartForegroundService(startIntent);
                }
                else
                {
                    Application.Context.StartService(startIntent);
                }
            }
            catch (Java.Lang.Exception ex)
            {
                // Only Java exceptions are caught. Other exceptions propagate after base.OnCreate
                // has run.
                log.Error("Activity could not be created", ex);
            }
            finally
            {
                // In finally so base.OnCreate runs even if starting the service fails. Android
                // throws when an activity skips it.
                base.OnCreate(savedInstanceState);
            }
        }
        #endregion

        protected override void OnStart()
        {
            base.OnStart();

            // Login data is taken only from SEND intents in the default category. Other launches
            // leave the stored values untouched.
            if (Intent?.Action == Intent.ActionSend &&
                (Intent?.Categories?.Contains(Intent.CategoryDefault) ?? false))
            {
                RemoteLoginData.SetupLoginData(Intent);
            }
            
            // Every launch forwards to MainActivity and closes the splash.
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
