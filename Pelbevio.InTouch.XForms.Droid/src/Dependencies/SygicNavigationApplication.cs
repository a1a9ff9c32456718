/*
 * Drives the Sygic app through the SygicWrapper binding instead of an intent, so
 * GenerateNavigationApplicationIntent returns null on every path. The SygicWrapper property
 * creates and initialises the wrapper once with the application context. On every access it checks
 * whether Sygic is running and, if not, schedules a start on the main thread at most once per
 * minute. A target is sent as a single station by coordinates, as a route of waypoints ending at
 * the target, or as an address when there is neither a position nor a waypoint. Every send is
 * posted to the main thread without being awaited.
 */
using Android;
using Android.Content;
using Android.Net;
using Android.OS;
using Com.Pelbevio.Sygic;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    internal sealed class SygicNavigationApplication : BaseNavigationApplication
    {
        /// <summary>
        /// Used only to probe whether any app handles this scheme.
        /// </summary>
        private static readonly Android.Net.Uri sygicUri = Android.Net.Uri.Parse("com.sygic.aura://");

        private SygicWrapper sygicWrapper;

        /// <summary>
        /// Tick deadline before which no new start is scheduled. The initial 0 lets the first
        /// access start Sygic at once.
        /// </summary>
        private long lastSygicStartAttempt = 0;

        public SygicNavigationApplication(IDataRepository dataRepository)
            : base(dataRepository, string.Empty)
        {
        }

        public override bool CanRoute => false;

        private SygicWrapper SygicWrapper
        {
            get
            {
                try
                {
                    if (this.sygicWrapper == null)
                    {
                        this.sygicWrapper = new SygicWrapper();
                        Log.Trace("++SygicWrapper.Init");
                        this.sygicWrapper.Init(Android.App.Application.Context);
                        Log.Trace("--SygicWrapper.Init");
                    }

                    bool sygicIsStarted;
                    try
                    {
                        Log.Trace("++SygicWrapper.IsStarted");
                        sygicIsStarted = this.sygicWrapper.IsStarted;
                        Log.Trace("--SygicWrapper.IsStarted");
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        // A failing IsStarted check counts as not started, so a start attempt may
                        // follow.
                        sygicIsStarted = false;
                    }

                    Log.DebugFormat("SygicConnector isStarted {0} lastSygicStartAttempt {1}", sygicIsStarted, this.lastSygicStartAttempt);
                    if (!sygicIsStarted)
                    {
                        // Throttles starts. An access at tick T schedules one start and moves the
                        // deadline to T plus 600,000,000 ticks (one minute). Accesses before then
                        // skip scheduling even if Sygic is still down.
                        if (this.lastSygicStartAttempt < DateTime.Now.Ticks)
                        {
                            this.lastSygicStartAttempt = DateTime.Now.Ticks + TimeSpan.TicksPerMinute;

                            // The start is posted to the main thread and not awaited, so the
                            // wrapper can be returned before Sygic is running.
                            DeviceEx.InvokeOnMainThreadAsync(() => 
                            {
                                Log.Trace("++SygicWrapper.StartSygic");
                                sygicWrapper.StartSygic(background: false);
                                Log.Trace("--SygicWrapper.StartSygic");
                            });

                            Log.DebugFormat("SygicConnector StartSygic scheduled");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // Any failure while creating or checking the wrapper yields null, and the
                    // caller then sends nothing.
                    return null;
                }

                return this.sygicWrapper;
            }
        }

        protected override Intent GenerateNavigationApplicationIntent(INavigationTarget navigationTarget, IEnumerable<IWaypoint> waypoints, NavigationMode navigationMode)
        {
            SygicWrapper wrapper = this.SygicWrapper;
            if (wrapper != null)
            {
                // Only a target at exactly 0,0 counts as having no position; one non-zero
                // component is enough.
                bool hasPos = navigationTarget.Latitude != decimal.Zero || navigationTarget.Longitude != decimal.Zero;
                // Waypoints are enumerated once here, and null becomes an empty list, so the
                // lambda below works on a stable copy.
                List<IWaypoint> wayPointsList = waypoints?.ToList() ?? new List<IWaypoint>();
                
                if (hasPos || wayPointsList.Count > 0)
                {
                    DeviceEx.InvokeOnMainThreadAsync(() =>
                    {
                        // With no waypoints, this branch is reached only when hasPos is true, so
                        // the coordinates are meaningful.
                        if (!wayPointsList.Any())
                        {
                            Log.Trace("++SendSingleStation by geo");
                            // Decimal coordinates are narrowed to float for the binding, which can
                            // drop precision.
                            wrapper.SendSingleStation(navigationTarget.Name, (float)navigationTarget.Latitude, (float)navigationTarget.Longitude);
                            Log.Trace("--SendSingleStation by geo");
                        }
                        else
                        {
                            // Flat array of longitude/latitude pairs, with the target appended as
                            // the last pair when it has a position. For example, two waypoints
                            // plus a position give length 6: waypoints at indices 0–3 and the
                            // target at 4 and 5. Without a position, the length is 4.
                            float[] wayPointsArray = new float[(wayPointsList.Count + (hasPos ? 1 : 0)) * 2];
                            for (int i = 0; i < wayPointsList.Count; ++i)
                            {
                                wayPointsArray[i * 2] = wayPointsList[i].Longitude;
                                wayPointsArray[i * 2 + 1] = wayPointsList[i].Latitude;
                            }

                            if (hasPos)
                            {
                                wayPointsArray[wayPointsArray.Length - 2] = (float)navigationTarget.Longitude;
                                wayPointsArray[wayPointsArray.Length - 1] = (float)navigationTarget.Latitude;
                            }

                            Log.Trace("++SendRoute");
                            wrapper.SendRoute(navigationTarget.Name, wayPointsArray);
                            Log.Trace("--SendRoute");
                        }
                    });
                }
                else
                {
                    DeviceEx.InvokeOnMainThreadAsync(() =>
                    {
                        Log.Trace("++SendSingleStation by address");
                        // Address fallback. The interpolation turns the house number into a
                        // string, giving an empty string when it is null.
                        wrapper.SendSingleStation(navigationTarget.Name, $"{navigationTarget.HouseNumber}", navigationTarget.Street, navigationTarget.City, navigationTarget.State, navigationTarget.PostalCode);
                        Log.Trace("--SendSingleStation by address");
                    });
                }
            }

            // The command was only posted to the main thread, so no intent is returned, whether or
            // not a wrapper was available.
            return null;
        }

        protected override string GetApplicationLabel()
        {
            return Strings.Navigation_AppName_SygicNavigation;
        }

        protected override bool IsNavigationApplicationAvailable()
        {
            // Availability reflects only intent resolution for the Sygic scheme, not whether the
            // wrapper can be created.
            return this.CanHandleIntent(new Intent(Intent.ActionView, sygicUri));
        }
    }
}
