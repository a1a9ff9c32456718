/*
 * Watches the current position against tagged geofences and raises GeofenceTriggered when one is
 * entered or left at a plausible speed. AddGeofences and RemoveGeofences keep a tag-to-array map
 * under its own lock. Position acquisition starts when the first tag arrives and stops when the
 * last one goes. Each position update from the base class runs CheckGeofence, which drops a whole
 * tag once any of its geofences fires. It also recomputes the acquisition interval from the
 * distance to the nearest boundary, so updates come more often near a fence.
 */
using System;
using System.Collections.Generic;
using Android.Locations;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System.Linq;
using IAlarmProvider = Pelbevio.Mobile.Contracts.IAlarmProvider;

namespace Pelbevio.Mobile.Gps
{
    /// <summary>
    /// The geofence provider.
    /// </summary>
    internal class GeofenceProvider : GpsCore, IGeofenceProvider
    {
        private const string GeofenceTimerTag = "GeofenceTimerTag";
        private const double SpeedTrigger = 2.78; //10km/H
        /// <summary>
        /// Used to turn a distance in metres into the shortest time, in seconds, in which the
        /// boundary could be reached.
        /// </summary>
        private const double MaxSpeed = 33.36;//120 km/H
        /// <summary>
        /// Bounds for the computed interval: one minute at the lowest, one hour at the highest.
        /// </summary>
        private static readonly TimeSpan minInterval = TimeSpan.FromMinutes(1.0);
        private static readonly TimeSpan maxInterval = TimeSpan.FromMinutes(60.0);
        /// <summary>
        /// Guarded by locking on itself. Each tag owns one array of geofences, which is replaced or
        /// removed as a whole.
        /// </summary>
        private readonly IDictionary<string, IGeofence[]> geofenceMap = new Dictionary<string, IGeofence[]>(1);
        /// <summary>
        /// Zero at first, so the first assignment of a real interval counts as a change and starts
        /// acquisition.
        /// </summary>
        private TimeSpan updateInterval = TimeSpan.Zero;

        public GeofenceProvider(IMobileServiceProvider serviceProvider)
            : base(serviceProvider, GeofenceTimerTag)
        {
        }

        public event EventHandler<GeofenceEventArgs> GeofenceTriggered;

        public TimeSpan UpdateInterval
        {
            get
            {
                return this.updateInterval;
            }

            set
            {
                // Restarts acquisition only on a real change, so CheckGeofence can assign the same
                // value repeatedly without restarting it.
                if (this.updateInterval != value)
                {
                    this.updateInterval = value;
                    this.StartGpsAcquring(this.updateInterval);
                }
            }
        }

        public void AddGeofences(string tag, IGeofence[] geofences)
        {
            lock (this.geofenceMap)
            {
                // Taken before the change so acquisition starts only on the empty-to-non-empty
                // step, at the one-minute interval. It stops only on the opposite step. Passing an
                // empty array simply removes the tag.
                var any = this.geofenceMap.Any();

                if (this.geofenceMap.ContainsKey(tag))
                {
                    this.geofenceMap.Remove(tag);
                }

                if (geofences.Any())
                {
                    log.DebugFormat("AddGeofences cnt:", geofences.Length);
                    foreach (var geofence in geofences)
                    {
                        geofence.ToLog(log);
                    }

                    this.geofenceMap[tag] = geofences;
                    if (!any)
                    {
                        this.StartGpsAcquring(minInterval);
                    }
                }
                else
                {
                    log.DebugFormat("AddGeofences cnt:", geofences.Length);
                    if (any && !this.geofenceMap.Any())
                    {
                        this.StopGpsAcquiring();
                    }
                }
            }

            // Runs after the lock is released and then takes the lock again itself, so a new
            // geofence the device is already inside or outside of can fire straight away.
            this.CheckGeofence();
        }

        public void RemoveGeofences(string tag)
        {
            // Stops acquisition only when the tag existed and was the last one; an unknown tag
            // changes nothing.
            lock (this.geofenceMap)
            {
                if (this.geofenceMap.ContainsKey(tag))
                {
                    this.geofenceMap.Remove(tag);
                    if (!this.geofenceMap.Any())
                    {
                        this.StopGpsAcquiring();
                    }
                }
            }
        }

        protected virtual void OnGeofenceTriggered(string tag, IGeofence geofence)
        {
            // Copied to a local so the null check and the post use the same delegate even if
            // subscribers change meanwhile.
            var eventTmp = this.GeofenceTriggered;
            if (eventTmp != null)
            {
                //Make sure fragment or activity does not block our runtime (on the pool: .NET has no delegate BeginInvoke)
                eventTmp.PostEvent(this, new GeofenceEventArgs(tag, geofence));
            }
            else
            {
                log.DebugFormat("OnGeofenceTriggered but nobody wants it tag {0} {1}", tag, geofence);
            }
        }

        protected override void OnUpdateGpsPosition()
        {
            this.CheckGeofence();
        }

        protected override void OnUpdateGpsState(GpsState state)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Drops all subscribers before the base class is disposed.
            this.GeofenceTriggered = null;
            base.Dispose(disposing);
        }

        private void CheckGeofence()
        {
            lock (this.geofenceMap)
            {
                var location = this.ProviderLocation;
                // Without a location nothing is checked and the interval keeps its current value.
                if (location == null)
                {
                    return;
                }

                var cnt = this.geofenceMap.Count;
                // Triggered tags are collected here and removed after the loop, because removing
                // from a Dictionary while enumerating it throws InvalidOperationException. A tag
                // may be listed more than once; removing a key that is already gone does nothing.
                var toDelete = new List<string>(cnt);

                log.DebugFormat("CheckGeofence Long: {0} Lat: {1} Speed {2}", location.Longitude, location.Latitude, location.HasSpeed ? location.Speed : -1);
                var minDistance = double.MaxValue;
                foreach (var item in this.geofenceMap)
                {
                    foreach (var geofence in item.Value)
                    {
                        var distance = this.GetDistance(geofence, location);

                        var tag = item.Key;

                        if ((geofence.Type == GeofenceType.Enter) && (distance < geofence.Radius))
                        {
                            // Enter fires inside the radius only when speed is unknown or below
                            // 2.78 m/s, so a vehicle passing through at speed does not trigger it.
                            if (!location.HasSpeed || location.Speed < SpeedTrigger)
                            {
                                this.OnGeofenceTriggered(tag, geofence);
                                toDelete.Add(tag);
                                // A fired geofence is left out of the distance minimum. The other
                                // geofences under the same tag are still checked and can fire as
                                // well.
                                continue;
                            }
                        }

                        if (geofence.Type == GeofenceType.Exit && distance > geofence.Radius)
                        {
                            // Exit fires outside the radius only when speed is unknown or above
                            // the trigger, so fixes drifting while the vehicle stands still do not
                            // count as leaving.
                            if (!location.HasSpeed || location.Speed > SpeedTrigger)
                            {
                                this.OnGeofenceTriggered(tag, geofence);
                                toDelete.Add(tag);
                                continue;
                            }
                        }

                        // Distance to the nearest boundary, measured from inside or outside. For
                        // example, 600 m from the centre of a 500 m fence gives 100.
                        minDistance = Math.Min(minDistance, Math.Abs(distance - geofence.Radius));
                    }

                    // Time to reach the nearest boundary at MaxSpeed, clamped to 60 to 3600 s. For
                    // example, 10000 / 33.36 gives about 300 s, while 1000 m gives about 30 s and
                    // is raised to 60. The value is set once per tag using the running minimum. If
                    // every geofence fired, minDistance stays double.MaxValue and the interval
                    // becomes one hour.
                    this.UpdateInterval = TimeSpan.FromSeconds(Math.Max(Math.Min(minDistance / MaxSpeed, maxInterval.TotalSeconds), minInterval.TotalSeconds));
                    log.DebugFormat("CheckGeofence minDistance {0} UpdateInterval {1}", minDistance, this.UpdateInterval);
                }

                foreach (var tag in toDelete)
                {
                    this.geofenceMap.Remove(tag);
                }

                if (!this.geofenceMap.Any())
                {
                    // With no geofences left the interval goes to the one-hour maximum;
                    // acquisition itself is not stopped here.
                    this.UpdateInterval = maxInterval;
                }
            }
        }

        private float GetDistance(IGeofence geofence, Location location)
        {
            var result = new float[1];
            // Android writes the distance in metres to result[0].
            Location.DistanceBetween(location.Latitude, location.Longitude, geofence.Latitude, geofence.Longitude, result);
            var distance = result[0];

            if (distance < 0)
            {
                log.ErrorFormat("GetDistance < 0 l1:{0} l2:{1} res: {2}", location, geofence, result);
            }

            return distance;
        }
    }
}
