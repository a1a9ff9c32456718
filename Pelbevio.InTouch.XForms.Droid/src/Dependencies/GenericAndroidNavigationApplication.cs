/*
 * Builds an Android view intent carrying a geo: URI for a navigation target and returns it only if
 * some installed app can resolve it. Otherwise it logs a warning and returns null. The
 * PreferGeoCoordinateNavigation flag and CanHandleIntent drive both the intent and the
 * availability probe. With the flag set, the URI is built from coordinates; otherwise it is built
 * from the address.
 */
using Android.Content;
using Android.Net;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using System.Collections.Generic;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    internal sealed class GenericAndroidNavigationApplication : BaseNavigationApplication
    {
        /// <summary>
        /// Fixed URIs used only for the availability probe, one of each geo: form the intent may
        /// take.
        /// </summary>
        private static readonly Uri geoCoordinateUri = Uri.Parse("geo:51.5000,7.5000");

        private static readonly Uri geoAddressUri = Uri.Parse("geo:0,0?q=Example+Street+1,+12345+Sampletown,+Germany");

        public GenericAndroidNavigationApplication(IDataRepository dataRepository)
            : base(dataRepository, string.Empty)
        {
        }

        public override bool CanRoute => false;

        protected override Intent GenerateNavigationApplicationIntent(INavigationTarget navigationTarget, IEnumerable<IWaypoint> waypoints, NavigationMode navigationMode)
        {
            string uri;

            // Coordinates are used only when they are preferred and GeoUtility accepts them.
            // Otherwise the address form is used, even when the flag is set.
            if (this.PreferGeoCoordinateNavigation && GeoUtility.IsValidGeoCoordinate(navigationTarget.Latitude, navigationTarget.Longitude))
            {
                uri = NavigationTarget.BuildGeoCoordinateUri(navigationTarget);
            }
            else
            {
                uri = NavigationTarget.BuildGeoAddressUri(navigationTarget);
            }

            Intent intent = new Intent(Intent.ActionView, Uri.Parse(uri));
            // Returning null instead of an intent that nothing can resolve lets the caller see
            // that no app responded.
            if (this.CanHandleIntent(intent))
            {
                return intent;
            }

            Log.Warn($"{nameof(GenericAndroidNavigationApplication)}.OpenNavigationApplication(): " + $"Not a single application can handle the intent '{intent}'.");
            return null;
        }

        protected override string GetApplicationLabel()
        {
            return Strings.Navigation_Default_Search;
        }

        protected override bool IsNavigationApplicationAvailable()
        {
            // The probe follows the preference flag, not the target. A real request may still fall
            // back to the address form.
            return this.CanHandleIntent(new Intent(Intent.ActionView, this.PreferGeoCoordinateNavigation ? geoCoordinateUri : geoAddressUri));
        }
    }
}
