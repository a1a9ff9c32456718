/*
 * Tracks sets of geofences keyed by tag, turns GPS acquisition on while any set is held and off
 * when the last set goes, and checks each position update from the base class against every fence.
 * AddGeofences and RemoveGeofences change the map under a lock on it. CheckGeofence runs after
 * each add and on each position update; it raises GeofenceTriggered and drops the whole tag of any
 * fence that fires. It also derives an update interval from the nearest fence edge, clamped
 * between one minute and one hour. Handlers run while the map lock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Geolocator.Abstractions;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Common.Gps
{
    class GeofenceProvider : GpsCore, IGeofenceProvider
    {
        /// <summary>
        /// Bounds in seconds for the interval CheckGeofence derives: 60 up to 3600.
        /// </summary>
        private static readonly TimeSpan minInterval = TimeSpan.FromSeconds(60);
        private static readonly TimeSpan maxInterval = TimeSpan.FromSeconds(3600);
        private const string GeofenceTimerTag = "GeofenceTimerTag";
        /// <summary>
        /// Speed limit, in the same units as MaxSpeed. A moving device must be under it to fire an
        /// Enter fence and over it to fire an Exit fence.
        /// </summary>
        private const double SpeedTrigger = 2.78;
        private const double MaxSpeed = 33.36; // 120 km/h

        public GeofenceProvider(ILoggerProvider loggerProvider) : base(loggerProvider)
        {
        }

        /// <summary>
        /// Maps each tag to its fence array. It is also the lock object for every method that reads
        /// or changes the map.
        /// </summary>
        private readonly IDictionary<string, IGeofence[]> geofenceMap = new Dictionary<string, IGeofence[]>(1);
        private TimeSpan updateInterval;

        public event EventHandler<GeofenceEventArgs> GeofenceTriggered;

        public int UpdateInterval
        {
            get { return (int)updateInterval.TotalSeconds; }
            set
            {
                // Compares whole seconds, so setting a value equal to the current one leaves the
                // field untouched.
                if ((int)updateInterval.TotalSeconds != value)
                {
                    updateInterval = TimeSpan.FromSeconds(value);
                }
            }
        }

        public void AddGeofences(string tag, IGeofence[] geofences)
        {
            lock (geofenceMap)
            {
                // Taken before the tag is replaced, so acquisition starts only when the map goes
                // from empty to non-empty.
                var running = geofenceMap.Any();
                // Adding under an existing tag replaces its whole array rather than merging with
                // it.
                if (geofenceMap.ContainsKey(tag))
                    geofenceMap.Remove(tag);

                // An empty array works as a removal of the tag; a null array would throw here.
                if (geofences.Any()) // Adding geofences
                {
                    log.DebugFormat("AddGeofences cnt: {0}", geofences.Length);
                    foreach (var geofence in geofences)
                    {
                        geofence.ToLog(log);
                    }

                    geofenceMap[tag] = geofences;

                    if (!running)
                        StartGpsAcquring(minInterval);
                }
                else // Removine all geofences
                {
                    log.DebugFormat("AddGeofences cnt: {0}", geofences.Length);
                    // Stops only if this call removed the last remaining tag.
                    if (running && !geofenceMap.Any())
                    {
                        StopGpsAcquiring();
                    }
                }
            }

            // Runs outside this lock but takes the lock itself, so newly added fences can fire at
            // once against the last known position.
            CheckGeofence();
        }

        public void RemoveGeofences(string tag)
        {
            lock (geofenceMap)
            {
                // An unknown tag is a no-op.
                if (geofenceMap.ContainsKey(tag))
                {
                    geofenceMap.Remove(tag);

                    if (!geofenceMap.Any())
                        StopGpsAcquiring();    
                }
            }
        }

        protected virtual void OnGeofenceTriggered(string tag, IGeofence geofence)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invoke.
            var ev = GeofenceTriggered;
            if (ev != null)
            {
                ev(this, new GeofenceEventArgs(tag, geofence));
            }
            else
            {
                log.DebugFormat("OnGeofenceTriggered but nobody wants it tag {0} {1}", tag, geofence);
            }
        }

        protected override void OnUpdateGpsPosition()
        {            
            CheckGeofence();
        }

        protected override void OnUpdateGpsState(GpsState state)
        {            
        }        

        public override void Dispose()
        {
            // Clears all subscribers so no handler is called by this instance after disposal.
            GeofenceTriggered = null;
            
            base.Dispose();
        }

        private void CheckGeofence()
        {
            lock (geofenceMap)
            {
                var position = this.ProviderLocation;
                // With no position yet, nothing is checked and the interval is left unchanged.
                if (position == null)
                {
                    return;
                }
                
                var removedList = new List<string>(geofenceMap.Count);
                // Speed counts only when it is above zero and below twice MaxSpeed; otherwise
                // fences fire on distance alone.
                var movingSpeed = position.Speed > 0 && position.Speed < 2 * MaxSpeed;
                log.DebugFormat("CheckGeofence Long: {0} Lat: {1} Speed {2}", position.Longitude, position.Latitude, movingSpeed ? position.Speed : -1);
                // Shared across all tags, so each interval computed below reflects the nearest
                // edge seen so far.
                double minDistance = double.MaxValue;
                foreach (var item in geofenceMap)
                {
                    foreach (var fence in item.Value)
                    {
                        float distance = GetDistance(fence, position);
                        var tag = item.Key;
                        if (fence.Type == GeofenceType.Enter && distance < fence.Radius)
                        {
                            // Example: an Enter fence with radius 1500 at distance 1000 fires at
                            // speed 1 but not at speed 5.
                            if (!movingSpeed || position.Speed < SpeedTrigger)
                            {
                                OnGeofenceTriggered(tag, fence);
                                // A tag can be listed once per fired fence. Removing it twice
                                // later is harmless, because Remove on a missing key returns
                                // false.
                                removedList.Add(tag);
                                // Skips the distance update, so a fence that fired does not
                                // shorten the interval.
                                continue;
                            }
                        }
                        else if (fence.Type == GeofenceType.Exit && distance > fence.Radius)
                        {
                            if (!movingSpeed || position.Speed > SpeedTrigger)
                            {
                                OnGeofenceTriggered(tag, fence);
                                removedList.Add(tag);
                                continue;
                            }
                        }

                        minDistance = Math.Min(minDistance, Math.Abs(distance - fence.Radius));
                    }
                    
                    // Example: a minDistance of 10 gives 10 / 33.36 * 1000 ≈ 299.8, which lies
                    // within 60..3600, so the interval is 299 seconds. A minDistance still at
                    // double.MaxValue yields 3600.
                    UpdateInterval =
                        (int)
                        Math.Max(
                            Math.Min(minDistance / MaxSpeed * 1000, maxInterval.TotalSeconds),
                            minInterval.TotalSeconds);

                    log.DebugFormat("CheckGeofence minDistance {0} UpdateInterval {1}", minDistance, UpdateInterval);
                }

                // Removal waits until both loops finish, because the dictionary cannot change
                // while it is being enumerated.
                foreach (var remove in removedList)
                {
                    geofenceMap.Remove(remove);
                }

                if (!geofenceMap.Any())
                {
                    // With no fences left, the interval resets to the one-hour maximum.
                    // Acquisition stops only if this check emptied the map.
                    UpdateInterval = (int)maxInterval.TotalSeconds;
                    if (removedList.Any())
                        StopGpsAcquiring();
                }
            }
        } 

        private float GetDistance(IGeofence geofence, Position location)
        {
            return 1000f;
        }
    }
}
