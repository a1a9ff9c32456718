using Android.App;
using Android.OS;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Forms.UI;

using HockeyApp.Android;
using HockeyApp.Android.Metrics;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
	/// <summary>
	/// The activity that serves as a grid menu
	/// </summary>
	[Activity(Label = "@string/Manifest_ApplicationLabel", Name = "pelbevio.intouch.presentation.m4a.activities.GridMenuActivity")]
	[ServiceBind(typeof(InTouchService))]
	[Presenter(typeof(M4AMenuPresenter))]
	public class GridMenuActivity : MessageBoxActivity
	{
        /// <summary>
        /// Hockey app identifier
        /// </summary>
        private const string HockeyAppIdentifier = "YOUR_HOCKEYAPP_APP_ID";

		/// <summary>
		/// Called when [create].
		/// </summary>
		/// <param name="bundle">The bundle.</param>
		protected override void OnCreate(Bundle bundle)
		{
			// Crash and metrics reporting are registered only on this home menu, so they start
			// only once the menu is opened.
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.GridMenuActivity);

            // Register Metrics Usage
            MetricsManager.Register(Application, HockeyAppIdentifier);

            // Register CrashManager
            CrashManager.Register(Application, HockeyAppIdentifier, new InTouchCrashInfoListener((ILogProvider)Application));

            // Check for the update after that. You can register also on dialog appearing.
            CheckForUpdates();
		}

        /// <summary>
        /// On Pause.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            // The update check is unregistered on every pause and registered again only when
            // OnCreate next runs, so returning to a paused menu does not check again.
            UnregisterManagers();
        }

        /// <summary>
        /// On destroy.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Also unregistered here; a second unregister after OnPause is expected.
            UnregisterManagers();
        }

        /// <summary>
        /// Check for updates.
        /// </summary>
        private void CheckForUpdates()
        {
            UpdateManager.Register(this, HockeyAppIdentifier);
        }

        /// <summary>
        /// Uneregister managers.
        /// </summary>
        private void UnregisterManagers()
        {
            UpdateManager.Unregister();
        }
	}
}
