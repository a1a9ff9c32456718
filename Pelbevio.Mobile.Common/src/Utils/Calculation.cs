/*
 * Computes the haversine distance between a geofence centre and a GPS position on a sphere of the
 * mean Earth radius.
 */
using System;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Common.Utils
{
    public static class Calculation
    {
        private const double EarthRadiusInMetres = 6371000;

        /// <summary>
        /// The great-circle (haversine) distance in metres between the fence's centre and the
        /// position.
        /// </summary>
        public static double Dist(IGeofence geofence, IGpsPosition position)
        {
            double ToRadians(double degrees) => degrees * Math.PI / 180;

            var dLat = ToRadians(position.Latitude - geofence.Latitude);
            var dLon = ToRadians(position.Longitude - geofence.Longitude);
            var a = Math.Pow(Math.Sin(dLat / 2), 2)
                    + Math.Cos(ToRadians(geofence.Latitude)) * Math.Cos(ToRadians(position.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            // Min(1, ...) keeps rounding from pushing the Asin argument above 1; two points one
            // degree of latitude apart give 2 * 6371000 * asin(sin(0.5°)), about 111,195 m.
            return 2 * EarthRadiusInMetres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }
}
