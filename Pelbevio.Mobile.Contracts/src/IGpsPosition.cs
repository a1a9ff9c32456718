using System;

namespace Pelbevio.Mobile.Contracts
{
    public partial interface IGpsPosition
    {
        /// <summary>
        ///     Gets the radial accuracy of the latitude/longitude fix, in meters.
        /// </summary>
        /// <value>The accuracy.</value>
        /// <remarks>
        /// This represents a radial accuracy relative to the true latitude and longitude at the 1-sigma level of confidence.  That is, there is roughly a 68% chance that the device is within the circular area defined by (latitude, longitude, accuracy).  
        /// </remarks>
        double Accuracy { get; }

        /// <summary>
        /// Speed is meaningful only when SpeedValid is true; the other Valid flags guard their
        /// values the same way.
        /// </summary>
        bool SpeedValid { get; }

        /// <summary>
        ///     Gets the current speed.
        /// </summary>
        /// <value>The speed in meters per second.</value>
        float Speed { get; }

        double Bearing { get; }

        double Altitude { get; }

        /// <summary>
        /// Time of the fix, not when it was read.
        /// </summary>
        DateTime Time { get; }

        bool LongitudeValid { get; }

        bool AltitudeValid { get; }

        /// <summary>
        ///     Gets the current longitude.
        /// </summary>
        /// <returns>The longitude.</returns>
        /// <value>The longitude.</value>
        double Longitude { get; }

        bool LatitudeValid { get; }

        /// <summary>
        ///     Gets the current latitude.
        /// </summary>
        /// <returns>The latitude.</returns>
        /// <value>The latitude.</value>
        double Latitude { get; }
    }
}
