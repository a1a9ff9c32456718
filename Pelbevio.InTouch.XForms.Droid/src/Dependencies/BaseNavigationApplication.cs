using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;

using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <inheritdoc cref="INavigationApplication" />
    /// <summary>
    /// Describes a navigation application that can be opened by 'InTouch X'.
    /// </summary>
    public abstract class BaseNavigationApplication : INavigationApplication
    {
        /// <summary>
        /// The instance to the mobile data repository.
        /// </summary>
        private readonly IDataRepository dataRepository;
        
        /// <summary>
        /// The package name, that is used by the navigation application.
        /// </summary>
        private readonly string packageName;

        /// <see cref="INavigationApplication.DisplayName" />
        /// <summary>
        /// Gets the display name of the navigation application.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Read from the package manager on every access; it is not cached.
                return GetApplicationLabel();
            }
        }
        
        /// <inheritdoc />
        /// <summary>
        /// Gets a value indicating whether the navigation application should be used to route to a navigation target. This is true for most navigations
        /// application, which is why this functionality is turned on by default.
        /// </summary>
        public virtual bool CanRoute => true;

        /// <see cref="INavigationApplication.IsAvailable" />
        /// <summary>
        /// Gets a value indicating whether the navigation application is available or not. The application may not be available, because it's not
        /// installed or activated.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                // Checked again on each read, so installing, removing or disabling the app shows
                // up at once.
                return IsNavigationApplicationAvailable();
            }
        }

        /// <summary>
        /// Gets the logger that is used for logging.
        /// </summary>
        protected ILog Log { get; }

        /// <see cref="INavigationApplication.PreferGeoCoordinateNavigation" />
        /// <summary>
        /// Gets a value indicating whether the navigation application uses geo coordinates for navigation.
        /// </summary>
        public bool PreferGeoCoordinateNavigation
        {
            get
            {
                return IsNavigationByGeoCoordinatesPreferred();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNavigationApplication" /> class.
        /// </summary>
        /// <param name="dataRepository">The instance to the data repository.</param>
        /// <param name="packageName">Name of the package.</param>
        protected BaseNavigationApplication(IDataRepository dataRepository, string packageName)
        {
            this.dataRepository = dataRepository;
            // A null name becomes empty and surrounding spaces are removed, so later lookups
            // always get a non-null, trimmed value.
            this.packageName = packageName?.Trim() ?? string.Empty;
            this.Log = LogManager.GetLogger(this.GetType());
        }

        /// <see cref="INavigationApplication.OpenNavigationApplication(INavigationTarget, IEnumerable{IWaypoint}, NavigationMode)" />
        /// <summary>
        /// Opens the navigation application with a certain <see cref="T:INavigationTarget" /> that should be routed to.
        /// </summary>
        /// <param name="navigationTarget">The instance that holds the navigation target to which the navigation application should route.</param>
        /// <param name="waypoints">The interim destinations including the start destination.</param>
        /// <param name="navigationMode">The <see cref="T:NavigationMode" /> can be set to indicate driving, biking or walking.</param>
        public void OpenNavigationApplication(INavigationTarget navigationTarget, IEnumerable<IWaypoint> waypoints = null, NavigationMode navigationMode = NavigationMode.Driving)
        {
            // Waypoints may be null; only the target is required.
            if (navigationTarget == null)
            {
                throw new System.ArgumentException("The target to navigate to must not be null.", nameof(navigationTarget));
            }

            // Subclasses may return null from GenerateNavigationApplicationIntent; that case is
            // logged as a failure and nothing is thrown.
            if (!this.TryOpenWithIntent(this.GenerateNavigationApplicationIntent(navigationTarget, waypoints, navigationMode)))
            {
                this.Log.Warn(this.GetType().Name + ".OpenNavigationApplication(): " + $"Could not create an Intent to navigate to the following target '{navigationTarget}'.");
            }
        }

        /// <summary>
        /// Returns <see cref="DisplayName"/>.
        /// </summary>
        public override string ToString()
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Tries to open the navigation application with the provided intent. Success or failure is returned.
        /// </summary>
        /// <param name="intent">The navigation intent.</param>
        protected virtual bool TryOpenWithIntent(Intent intent)
        {
            if (intent == null)
            {
                return false;
            }

            // Checking for a handling activity first keeps StartActivity from throwing when no app
            // can take the intent.
            if (Android.App.Application.Context?.PackageManager?.ResolveActivity(intent, PackageInfoFlags.Activities) == null)
            {
                return false;
            }

            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            Android.App.Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));

            return true;
        }

        /// <summary>
        /// Determines whether [the navigation application] can handle an [intent].
        /// </summary>
        /// <param name="intent">The intent.</param>
        /// <returns><c>true</c> if the intent can resolve an activity; otherwise, <c>false</c>.</returns>
        protected bool CanHandleIntent(Intent intent)
        {
            PackageManager packageManager = Android.App.Application.Context?.PackageManager;
            // Either a null intent or a missing package manager counts as unhandled.
            return (intent != null) && (packageManager != null) && (intent.ResolveActivity(packageManager) != null);
        }

        /// <summary>
        /// Gets the label of the navigation application.
        /// </summary>
        /// <returns>The label of the Android navigation application.</returns>
        protected virtual string GetApplicationLabel()
        {
            PackageManager packageManager = Android.App.Application.Context?.PackageManager;
            // A package that is not installed yields no application info, so the package name is
            // used as the label.
            var applicationInfo = this.TryGetApplicationInfo(packageManager);

            string displayName = applicationInfo?.LoadLabel(packageManager)?.Trim();

            // A blank label falls back to the package name, so the result is never empty for a
            // non-empty package.
            return string.IsNullOrWhiteSpace(displayName) ? this.packageName : displayName;
        }

        /// <summary>
        /// Determines whether the navigation application is available or not on the device.
        /// </summary>
        /// <returns>True if the navigation application is available, false otherwise.</returns>
        protected virtual bool IsNavigationApplicationAvailable()
        {
            PackageManager packageManager = Android.App.Application.Context?.PackageManager;
            var applicationInfo = this.TryGetApplicationInfo(packageManager);

            // An installed but disabled app counts as unavailable.
            return applicationInfo != null && applicationInfo.Enabled;
        }

        /// <summary>
        /// Gets the application info of the navigation application, or null if it is not installed.
        /// </summary>
        private ApplicationInfo TryGetApplicationInfo(PackageManager packageManager)
        {
            try
            {
                return packageManager?.GetApplicationInfo(this.packageName, PackageInfoFlags.Activities);
            }
            catch (PackageManager.NameNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines whether the navigation application uses geo coordinates for navigation or navigate with <see cref="T:INavigationTarget" />.
        /// </summary>
        /// <returns>True if the navigation application uses geo coordinates for navigation, false otherwise.</returns>
        protected virtual bool IsNavigationByGeoCoordinatesPreferred()
        {
            // A missing configuration compares as not equal, so address-based routing is the
            // default.
            return RoutingBy.GeoCoordinates.Equals(this.dataRepository.Configuration?.RoutingBy);
        }

        /// <summary>
        /// Returns the android intent for the navigation application.
        /// </summary>
        /// <param name="navigationTarget">The instance that holds the navigation target to which the navigation application should route.</param>
        /// <param name="waypoints">The interim destinations including the start destination.</param>
        /// <param name="navigationMode">The <see cref="T:NavigationMode" /> can be set to indicate driving, biking or walking.</param>
        /// <returns>The new <see cref="T:Intent" />.</returns>
        protected abstract Intent GenerateNavigationApplicationIntent(INavigationTarget navigationTarget, IEnumerable<IWaypoint> waypoints, NavigationMode navigationMode);
    }
}
