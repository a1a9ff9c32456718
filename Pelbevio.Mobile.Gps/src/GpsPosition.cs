/*
 * Wraps an Android Location and an optional GpsStatus as an IGpsPosition, computing each value on
 * read. Missing optional data falls back to placeholder values (speed 0, heading -1, altitude 0)
 * alongside Valid flags.
 */
using Android.Locations;
using Pelbevio.Mobile.Contracts;
using System;
using System.Linq;

namespace Pelbevio.Mobile.Gps
{
    public class GpsPosition : IGpsPosition
    {
        /// <summary>
        /// Unix epoch in .NET ticks; Location.Time counts milliseconds from it.
        /// </summary>
        static readonly long epochTicks = new DateTime(1970, 1, 1, 0,0,0,DateTimeKind.Utc).Ticks;

        private const int GoodSatellites = 4;
        private const long GoodAccuracy = 100;

        private GpsStatus GpsStatus { get; }
        private Android.Locations.Location Location { get; }

        public GpsPosition(Android.Locations.Location location, GpsStatus gpsStatus)
        {
            Location = location;
            GpsStatus = gpsStatus;
        }

        public bool SatelliteCountValid => GpsStatus?.Satellites != null;  
        /// <summary>
        /// Counts every reported satellite, or -1 when no status is available.
        /// </summary>
        public int SatelliteCount => GpsStatus?.Satellites?.ToEnumerable().OfType<GpsSatellite>().Count() ?? -1;

        public bool SatellitesInViewCountValid => GpsStatus?.Satellites != null;
        /// <summary>
        /// Counts only satellites used in the fix, or 0 without a status.
        /// </summary>
        public int SatellitesInViewCount => GpsStatus?.Satellites?.ToEnumerable().OfType<GpsSatellite>().Count(s => s.UsedInFix()) ?? 0;

        public double Accuracy => Location.Accuracy;

        public bool SpeedValid => Location.HasSpeed;
        public float Speed => Location.HasSpeed? Location.Speed : 0f;
        public double Heading => Location.HasBearing ? Location.Bearing : -1;
        public double Bearing => Heading;
        public bool AltitudeValid => Location.HasAltitude;
        public double Altitude => Location.HasAltitude? Location.Altitude : 0;

        public bool TimeValid => true;
        /// <summary>
        /// Milliseconds times 10000 gives ticks, so 1000 ms maps to one second past the epoch; a
        /// non-positive time falls back to the current UTC time, which is why TimeValid is always
        /// true.
        /// </summary>
        public DateTime Time => (Location.Time > 0) ? new DateTime(Location.Time * 10000 + epochTicks) : DateTime.UtcNow;

        /// <summary>
        /// Valid when the reported accuracy is under 100; with no accuracy, a status with at least
        /// 4 satellites used in the fix is required, e.g. 3 gives false.
        /// </summary>
        public bool LongitudeValid => Location.HasAccuracy ? (Location.Accuracy < GoodAccuracy) : (SatellitesInViewCountValid && !(SatellitesInViewCount < GoodSatellites));
        public double Longitude => Location?.Longitude ?? 0;

        public bool LatitudeValid => Location.HasAccuracy ? (Location.Accuracy < GoodAccuracy) : (SatellitesInViewCountValid && !(SatellitesInViewCount < GoodSatellites));
        public double Latitude => Location?.Latitude ?? 0;
    }
}
