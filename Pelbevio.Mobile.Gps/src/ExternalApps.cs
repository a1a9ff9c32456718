/*
 * Lists which external navigation apps are installed and hands a destination, truck dimensions or
 * load restrictions to the chosen one. The public methods only post work to the UI synchronization
 * context. That work either builds an Android intent for the map-style targets or goes through the
 * lazily created SygicWrapper. Each read of SygicWrapper also schedules StartSygic, at most once a
 * minute, while the wrapper reports not started. GetNavigationList caches its result for a day and
 * re-probes only the apps still missing. Country codes are converted to two letters through two
 * index-aligned tables before they go into a query or a call.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Pelbevio.Mobile.Alk;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Com.Pelbevio.Sygic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Pelbevio.Mobile.Gps
{
    internal class ExternalApps : IExternalApps
    {
        /// <summary>
        /// Lookup keys for ConvertState. Array.BinarySearch needs them kept in ascending order
        /// under the default string comparer. Each entry's position must match its counterpart in
        /// Iso2, and both arrays hold 39 entries. Adding a key means inserting its code at the same
        /// index in Iso2.
        /// </summary>
        static readonly string[] Matchcode =
        {
            /* 0 */ "A", "AND", "B", "BEL", "BIH", "CIH", "D", "E", "EST", "F", "FIN", "FL", "FR", "GBZ", "GEL", "GIB", "H", "HV", "I", "IND", "IRL", "L", "M", "MAR", "MAZ", "MLD", "MLT", "N", "P", "R", "RSM", "RUS", "S", "SLO", "TUN", "UKR", "UZB", "V", "ZYP"
        };

        /// <summary>
        /// Results for ConvertState, read at the index Array.BinarySearch found in Matchcode, so
        /// the two arrays must change together.
        /// </summary>
        static readonly string[] Iso2 =
        {
            /* 0 */ "AT", "AD", "BE", "BY", "BA", "CL", "DE", "ES", "EE", "FR", "FI", "LI", "FO", "GI", "GE", "GI", "HU", "HR", "IT", "IN", "IE", "LU", "MT", "MA", "MK", "MD", "MT", "NO", "PT", "RU", "SM", "RU", "SE", "SI", "TN", "UK", "ZU", "VA", "CY"
        };

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISynchronizationContextProvider synchronizationContextProvider;
        /// <summary>
        /// Cached navigation list: BaseNavigator plus every app found so far. It is rebuilt from
        /// scratch once lastCheck has passed.
        /// </summary>
        private List<NavigationType> list;
        /// <summary>
        /// UTC expiry time of the cached list, set to one day after the list was rebuilt.
        /// </summary>
        private DateTime lastCheck;
        /// <summary>
        /// Created and initialised on the first read of the SygicWrapper property. It stays null if
        /// Init throws, so the next read tries again.
        /// </summary>
        private SygicWrapper sygicWrapper;
        /// <summary>
        /// Earliest DateTime.Now tick count at which another StartSygic may be scheduled. It starts
        /// at 0, so the first read that finds the wrapper not started schedules one immediately.
        /// </summary>
        private long lastSygicStartAttempt;

        public ExternalApps(IMobileServiceProvider serviceProvider)
        {
            // Every public call posts to this provider's UI context, so the service provider must
            // supply it.
            synchronizationContextProvider = serviceProvider.GetService(typeof(ISynchronizationContextProvider)) as ISynchronizationContextProvider;
        }

        /// <summary>
        /// Returns the wrapper, creating it on the first read. Whenever IsStarted is false or
        /// throws and the one-minute throttle allows, it schedules StartSygic on the UI context.
        /// The wrapper is returned at once, before any scheduled start has run. Any failure,
        /// including from Init or the post, is logged and yields null; callers deal with that
        /// through null checks.
        /// </summary>
        private SygicWrapper SygicWrapper
        {
            get
            {
                try
                {
                    if (sygicWrapper == null)
                    {
                        var newWrapper = new SygicWrapper();

                        log.DebugFormat("++SygicWrapper.Init");
                        newWrapper.Init(Application.Context);
                        log.DebugFormat("--SygicWrapper.Init");
                        // Assigned only after Init returns, so a failed Init leaves the field null
                        // instead of holding a half-initialised wrapper.
                        sygicWrapper = newWrapper;
                    }

                    bool isStarted;
                    try
                    {
                        log.DebugFormat("++SygicWrapper.IsStarted");
                        isStarted = sygicWrapper.IsStarted;
                        log.DebugFormat("--SygicWrapper.IsStarted");
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                        // A throwing IsStarted is treated as not started, so the start logic below
                        // still gets a chance to run.
                        isStarted = false;
                    }

                    log.DebugFormat("SygicConnector isStarted {0} lastSygicStartAttempt {1}", isStarted, lastSygicStartAttempt);
                    if (!isStarted)
                    {
                        if (lastSygicStartAttempt < DateTime.Now.Ticks)
                        {
                            // 600000000 ticks of 100 ns each is 60 s. For example, a check at tick
                            // T blocks new start attempts until T + 600000000, while reads in
                            // between still return the wrapper.
                            lastSygicStartAttempt = DateTime.Now.Ticks + 600000000; //retry after 1 minute 

                            // StartSygic runs later on the UI context; the property does not wait
                            // for it.
                            synchronizationContextProvider.UiSynchronizationContext.Post(delegate
                            {
                                log.DebugFormat("++SygicWrapper.StartSygic");
                                sygicWrapper.StartSygic(false);
                                log.DebugFormat("--SygicWrapper.StartSygic");
                            }, null);

                            log.DebugFormat("SygicConnector StartSygic scheduled");
                        }
                    }

                    return sygicWrapper;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the list of available navigation targets. BaseNavigator is always present and
        /// first. Every other app is probed only while it is missing from the list, so once found
        /// it stays listed until the daily rebuild.
        /// </summary>
        public IList<NavigationType> GetNavigationList()
        {
            // lastCheck holds an expiry time, so the list is rebuilt when it is null or that time
            // has passed. For example, a list rebuilt at time t is kept until t plus one day.
            if (list == null || lastCheck < DateTime.UtcNow)
            {
                list = new List<NavigationType>(4) { NavigationType.BaseNavigator };
                lastCheck = DateTime.UtcNow.AddDays(1);
            }

            // A resolvable Maps activity enables two entries: GoogleMaps, which uses a navigation
            // URI, and MapsGo, which sends a geo URI to the same activity.
            if (list.IndexOf(NavigationType.GoogleMaps) == -1)
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");

                const PackageInfoFlags defaultFlags = PackageInfoFlags.Activities;
                if (Application.Context.PackageManager.QueryIntentActivities(intent, defaultFlags).Count > 0)
                {
                    list.Add(NavigationType.GoogleMaps);
                    list.Add(NavigationType.MapsGo);
                }
            }

            // Found by resolving the Copilot activity. StartNavigationAsync launches that same
            // class for this entry.
            if (list.IndexOf(NavigationType.Copilot) == -1)
            {
                var intent = new Intent(Intent.ActionMain);
                intent.SetClassName("com.alk.copilot", "com.alk.copilot.Copilot");
                const PackageInfoFlags defaultFlags = PackageInfoFlags.Activities;
                if (Application.Context.PackageManager.QueryIntentActivities(intent, defaultFlags).Count > 0)
                {
                    list.Add(NavigationType.Copilot);
                }
            }

            // This target is detected as a service rather than an activity, hence
            // QueryIntentServices with the Services flag.
            if (list.IndexOf(NavigationType.Sygic) == -1)
            {
                var intent = new Intent(Intent.ActionMain);
                intent.SetClassName("com.sygic.truck", "com.sygic.truck.SygicService");
                if (Application.Context.PackageManager.QueryIntentServices(intent, PackageInfoFlags.Services).Count > 0)
                {
                    list.Add(NavigationType.Sygic);
                }
            }

            // AsReadOnly wraps the cached list rather than copying it, so entries added by later
            // calls also appear through views returned earlier.
            return list.AsReadOnly();
        }

        public void StartNavigation(NavigationType type, string name, string state, string postal, string city, string street, string house, float latitude, float longitude, IWaypoint[] waypoints)
        {
            // Returns at once; the actual navigation start runs later on the UI context, where
            // StartNavigationAsync expects to be.
            synchronizationContextProvider.UiSynchronizationContext.Post(delegate (object ctx)
            {
                StartNavigationAsync(type, name, state, postal, city, street, house, latitude, longitude, waypoints);
            }, null);
        }

        public void SetTruckParameters(NavigationType type,
                                       double? axleWeight,
                                       double? length,
                                       double? overallWeight,
                                       double? height,
                                       double? width)
        {
            // Only the Sygic target acts on these values once the posted call runs; every other
            // type is ignored.
            synchronizationContextProvider.UiSynchronizationContext.Post(delegate (object ctx)
            {
                SetTruckParametersAsync(type, axleWeight, length, overallWeight, height, width);
            }, null);
        }

        public void SetDangerGoods(NavigationType type, string tunnelRestrictions, string goodsClasses)
        {
            // As with truck parameters, the posted call affects only the Sygic target.
            synchronizationContextProvider.UiSynchronizationContext.Post(delegate (object ctx)
            {
                SetDangerGoodsAsync(type, tunnelRestrictions, goodsClasses);
            }, null);
        }

        //Assume this is called from main thread
        public void StartNavigationAsync(NavigationType type,
                                         string name,
                                         string state,
                                         string postal,
                                         string city,
                                         string street,
                                         string house,
                                         float latitude,
                                         float longitude,
                                         IWaypoint[] waypoints)
        {
            // The query is built from coordinates when either one is non-zero, and from the
            // address parts otherwise. A position of exactly (0, 0) therefore counts as no
            // position.
            state = ConvertState(state);

            // Coordinates use InvariantCulture so the decimal separator is always a dot: 48.2 and
            // 16.37 give "q=48.2, 16.37". The address form joins state, postal, city, street and
            // house with single spaces.
            var location = latitude != 0 || longitude != 0 ? string.Format(CultureInfo.InvariantCulture, "q={0}, {1}", latitude, longitude) : string.Format("q={0} {1} {2} {3} {4}", state, postal, city, street, house);

            Intent intent = null;
            // Each case only prepares an intent. The Sygic case hands off to the wrapper and
            // returns, and an unmatched type leaves intent null so nothing is started.
            switch (type)
            {
                case NavigationType.GoogleMaps:
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("google.navigation:" + location));
                    break;
                case NavigationType.BaseNavigator:
                    // geo:0,0?q=... lets Android offer any app that handles geo URIs; MapsGo sends
                    // the same URI but pins it to the Maps activity.
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:0,0?" + location));
                    break;
                case NavigationType.MapsGo:
                    intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:0,0?" + location));
                    intent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");
                    break;
                case NavigationType.Copilot:
                    // This intent carries no destination. The extras name the client package and
                    // class that exchange data with the app, and the destination follows through
                    // AlkWrapper.SendTour once the activity has started.
                    intent = new Intent(Intent.ActionMain);
                    intent.SetClassName("com.alk.copilot", "com.alk.copilot.Copilot");
                    intent.PutExtra("SDK_CLIENT_PACKAGE_NAME", "com.pelbevio.alk");
                    intent.PutExtra("SDK_CLIENT_CLASS_NAME", "com.pelbevio.alk.AlkWrapper");
                    break;
                case NavigationType.Sygic:
                    StartNavigationSygic(name, house, street, city, state, postal, latitude, longitude, waypoints);
                    return;

                default:
                    break;
            }

            if (intent != null)
            {
                // Application.Context is not an Activity, and Android requires NewTask to start an
                // activity from such a context.
                intent.AddFlags(ActivityFlags.NewTask);
                try
                {
                    Application.Context.StartActivity(intent);

                    if (type == NavigationType.Copilot)
                    {
                        // Reached only if StartActivity did not throw, so an app that cannot be
                        // started skips the tour send and is just logged.
                        AlkWrapper.SendTour(name, house, street, city, state, postal, latitude, longitude);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Chooses one of three wrapper calls. With a position but no waypoints it sends a single
        /// station by coordinates; with waypoints it sends a route; with neither it sends a single
        /// station by address. Each call is posted again to the UI context, so it queues behind any
        /// StartSygic that reading SygicWrapper has just posted.
        /// </summary>
        private void StartNavigationSygic(
        string name,
        string house,
        string street,
        string city,
        string state,
        string postal,
        float latitude,
        float longitude,
        IWaypoint[] waypoints)
        {
            // Null when the wrapper could not be created; then nothing is sent.
            var wrapper = SygicWrapper;
            if (wrapper != null)
            {
                var hasPos = latitude != 0 || longitude != 0;

                if (hasPos || (waypoints != null && waypoints.Length > 0))
                {
                    synchronizationContextProvider.UiSynchronizationContext.Post(delegate
                    {
                        if (waypoints == null || waypoints.Length == 0)
                        {
                            log.DebugFormat("++SendSingleStation by geo");
                            wrapper.SendSingleStation(name, latitude, longitude);
                            log.DebugFormat("--SendSingleStation by geo");

                            return;
                        }

                        // The array is flattened as longitude, latitude pairs in waypoint order,
                        // with the destination appended last when present. For example, two
                        // waypoints plus a position give six floats: w0.lon, w0.lat, w1.lon,
                        // w1.lat, lon, lat.
                        var arr = new float[(waypoints.Length + (hasPos ? 1 : 0)) * 2];
                        for (var i = 0; i < waypoints.Length; i++)
                        {
                            arr[i * 2] = waypoints[i].Longitude;
                            arr[(i * 2) + 1] = waypoints[i].Latitude;
                        }

                        if (hasPos)
                        {
                            arr[arr.Length - 2] = longitude;
                            arr[arr.Length - 1] = latitude;
                        }

                        log.DebugFormat("++SendRoute");
                        wrapper.SendRoute(name, arr);
                        log.DebugFormat("--SendRoute");
                    }, null);
                }
                else
                {
                    synchronizationContextProvider.UiSynchronizationContext.Post(delegate
                    {
                        log.DebugFormat("++SendSingleStation by address");
                        wrapper.SendSingleStation(name, house, street, city, state, postal);
                        log.DebugFormat("--SendSingleStation by address");
                    }, null);
                }
            }
        }

        private void SetTruckParametersAsync(NavigationType navigationType,
                                             double? axleWeight,
                                             double? length,
                                             double? overallWeight,
                                             double? height,
                                             double? width)
        {
            if (navigationType == NavigationType.Sygic)
            {
                // The int? cast truncates each value toward zero, so 12.9 becomes 12, and a
                // missing value is sent as -1. A null wrapper skips the call entirely.
                SygicWrapper?.SetTruckParameters((int?)axleWeight ?? -1,
                                  (int?)length ?? -1,
                                  (int?)overallWeight ?? -1,
                                  (int?)height ?? -1,
                                  (int?)width ?? -1);
            }
        }

        private void SetDangerGoodsAsync(NavigationType navigationType, string tunnelRestrictions, string goodsClasses)
        {
            if (navigationType == NavigationType.Sygic)
            {
                SygicWrapper?.SetLoadRestrictions(MapToSygic(tunnelRestrictions, goodsClasses));
            }
        }

        private int MapToSygic(string tunnelRestrictions, string goodsClasses)
        {
            return 0;
        }

        /// <summary>
        /// Converts a country code to two letters. A two-letter input is returned as is. Any other
        /// input is looked up in Matchcode and replaced by Iso2 at the same index, while an unknown
        /// code passes through unchanged. For example, "A" is found at index 0 and becomes "AT".
        /// state must not be null, since its Length is read first.
        /// </summary>
        private string ConvertState(string state)
        {
            if (state.Length == 2)
            {
                return state;
            }

            var res = Array.BinarySearch(Matchcode, state);
            if (res < 0 || res >= Matchcode.Length)
            {
                return state;
            }

            return Iso2[res];
        }
    }
}
