/*
 * Adapts a Plugin.Geolocator Position to IGpsPosition, reading each value from the wrapped
 * position on every access. Satellite counts are not available and are reported as invalid with
 * -1. Latitude, longitude and speed count as valid only when horizontal accuracy is below 100.
 */
using System;
using Plugin.Geolocator.Abstractions;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Common.Gps
{
    /// <summary>
    /// Gps class.
    /// </summary>
    public class GpsPosition : IGpsPosition
    {
        /// <summary>
        /// Threshold shared by the validity checks and the altitude check.
        /// </summary>
        private const double GoodAccuracy = 100.0d;

        public GpsPosition(Position location)
        {
            this.Location = location;
        }

        public bool SatelliteCountValid
        {
            get
            {
                return false;
            }
        }

        public int SatelliteCount
        {
            get
            {
                return -1;
            }
        }

        public bool SatellitesInViewCountValid
        {
            get
            {
                return false;
            }
        }

        public int SatellitesInViewCount
        {
            get
            {
                return -1;
            }
        }

        public double Accuracy
        {
            get
            {
                return this.Location.Accuracy;
            }
        }

        public bool SpeedValid
        {
            get
            {
                // Speed validity is judged by horizontal accuracy, the same test used for latitude
                // and longitude.
                return this.Location.Accuracy < GoodAccuracy;
            }
        }

        public float Speed
        {
            get
            {
                return (float)this.Location.Speed;
            }
        }

        public double Heading
        {
            get
            {
                return this.Location.Heading;
            }
        }

        public int Altitude
        {
            get
            {
                // Altitude is used only when its own accuracy is below the threshold, otherwise 0.
                // Convert.ToInt32 rounds half to even, so 12.5 becomes 12 and 13.5 becomes 14.
                return this.Location.AltitudeAccuracy < GoodAccuracy ? Convert.ToInt32(this.Location.Altitude) : 0;
            }
        }

        public bool TimeValid
        {
            get
            {
                return true;
            }
        }

        public DateTime Time
        {
            get
            {
                // Converting to UTC drops the timestamp's offset from the returned DateTime.
                return this.Location.Timestamp.UtcDateTime;
            }
        }

        public bool LongitudeValid
        {
            get
            {
                return this.Location.Accuracy < GoodAccuracy;
            }
        }

        public double Longitude
        {
            get
            {
                return this.Location.Longitude;
            }
        }

        public bool LatitudeValid
        {
            get
            {
                return this.Location.Accuracy < GoodAccuracy;
            }
        }   

        public double Latitude
        {
            get
            {
                return this.Location.Latitude;
            }
        }

        private Position Location { get; set; }
    }
}
