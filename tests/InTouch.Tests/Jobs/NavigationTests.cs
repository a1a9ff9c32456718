/*
 * Drives the stop navigation end to end against an in-process server and a simulated Android host,
 * checking which external app receives the stop's target and in what form. It hooks the Sygic
 * wrapper's JNI class so that its calls are recorded, clears one stop's coordinates in the server
 * state, and installs fake Maps and Sygic apps whose intent filters match the schemes the app
 * sends. It then logs in and navigates from a stop with coordinates and from one without. The
 * recorded Sygic calls are shared with the hook's callback, so every access to them holds their
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using InTouch.Tests.Start;
using InTouchServer;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Views;
using Xunit;

namespace InTouch.Tests.Jobs
{
    using static Ui;

    public class NavigationTests
    {
        // Google Maps (routing) and Sygic are installed; the stop's navigation asks routing or address (the seed leaves it
        // to the driver): routing opens Google's navigation, address offers the map search (Maps) and Sygic (its SDK),
        // each given the stop's position (the seed's routing by coordinates); a stop without coordinates, its address.
        [Fact]
        public void EachNavigationAppReceivesTheStopsTarget()
        {
            // Filled from the JNI callback, which may run on another thread than the test.
            var sygic = new List<(string Call, object[] Args)>();
            // The callback returns null for each call, so the wrapper's methods do nothing beyond
            // being recorded.
            JNIEnv.RegisterClass("com/pelbevio/sygic/SygicWrapper", (peer, call, args) =>
            {
                lock (sygic)
                    sygic.Add((call, args));
                return null;
            });
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            // Done before the app starts, so the first download already has stop 5013 without a
            // position and the app must fall back to its address.
            lock (server.State)
                foreach (var leipzig in server.State.Companies[0].Vehicles[0].Tours.First().Stations.Where(s => s.Id == 5013))
                    (leipzig.Latitude, leipzig.Longitude) = (null, null); // no coordinates, as the seed's stop 6013
            using var app = new RunningApp(server.Url);
            // Maps takes both the geo and google.navigation schemes, so the routing intent and the
            // map search intent both resolve to it.
            AndroidHost.InstallApp("com.google.android.apps.maps", "Maps", View("geo"), View("google.navigation"));
            AndroidHost.InstallApp("com.sygic.aura", "Sygic", View("com.sygic.aura"));
            LogIn();
            var stop = OpenStop(501, 5011);

            // With no app given, only the option dialog is answered; routing opens Google's
            // navigation without the second chooser.
            void Navigate(string option, string app = null)
            {
                ToolbarItem(stop, Strings.Functions_Navigation);
                Choose(Strings.Dialog_NavigationAppOption, option);
                if (app != null)
                    Choose(Strings.StationDetail_NavigationHeader, app);
            }

            Navigate(Strings.NavigationAppOptionRouting);
            Navigate(Strings.NavigationAppOptionAddress, Strings.Navigation_Default_Search);
            // Both intents must have gone out before the assertion, which checks them in order:
            // routing first, then the map search.
            RunningApp.WaitUntil(() => AndroidHost.ExternalActivities.Count == 2, "the navigation apps were not opened");
            // The position goes in as latitude,longitude, e.g. 52.5304,13.3847; the geo intent
            // puts 0,0 as its own point and the target in its query.
            Assert.Equal(new[] { "google.navigation:q=52.5304,13.3847", "geo:0,0?q=52.5304,13.3847" },
                AndroidHost.ExternalActivities.Select(a => a.Intent.Data.ToString()));
            Assert.All(AndroidHost.ExternalActivities, a => Assert.Equal("com.google.android.apps.maps", a.PackageName));

            Navigate(Strings.NavigationAppOptionAddress, Strings.Navigation_AppName_SygicNavigation);
            // Matched by prefix, so any text after the method name in the recorded call key does
            // not matter.
            RunningApp.WaitUntil(() => { lock (sygic) return sygic.Any(c => c.Call.StartsWith("sendSingleStation")); }, "Sygic got no stop");
            object[] sent;
            lock (sygic)
                sent = sygic.Single(c => c.Call.StartsWith("sendSingleStation")).Args;
            // Sygic gets the address text and the two coordinates; Convert.ToSingle accepts
            // whichever numeric type the arguments were boxed as.
            Assert.Equal(("Demo Transport Hub Berlin Invalidenstrasse 1", 52.5304f, 13.3847f), ((string)sent[0], Convert.ToSingle(sent[1]), Convert.ToSingle(sent[2])));

            // Finishing both activities brings the stop page back; the back press then leaves the
            // stop for the tour page.
            foreach (var maps in AndroidHost.ExternalActivities)
                maps.Finish(); // the driver comes back from Maps, then from the stop to the tour
            AndroidHost.PressBack();
            stop = OpenStop(WaitFor<TourPage>(p => true), 5013);
            Navigate(Strings.NavigationAppOptionRouting);
            Navigate(Strings.NavigationAppOptionAddress, Strings.Navigation_Default_Search);
            RunningApp.WaitUntil(() => AndroidHost.ExternalActivities.Count == 2, "the navigation apps were not opened for the stop without coordinates");
            // With no coordinates, the stop's address is percent-encoded (%2C for a comma, %20 for
            // a space) and used as the query in both schemes.
            Assert.Equal(new[] { "google.navigation:q=DE%2C%2004109%2C%20Leipzig%2C%20Markt%2C%201", "geo:0,0?q=DE%2C%2004109%2C%20Leipzig%2C%20Markt%2C%201" }, AndroidHost.ExternalActivities.Select(a => a.Intent.Data.ToString()));
            JNIEnv.UnregisterClass("com/pelbevio/sygic/SygicWrapper");
        }

        /// <summary>
        /// An implicit view intent resolves only to a filter that has ACTION_VIEW, the default
        /// category and a matching data scheme.
        /// </summary>
        private static IntentFilter View(string scheme)
        {
            var filter = new IntentFilter(Intent.ActionView);
            filter.AddCategory(Intent.CategoryDefault);
            filter.AddDataScheme(scheme);
            return filter;
        }
    }
}
