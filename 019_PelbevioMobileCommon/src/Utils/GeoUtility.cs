namespace Pelbevio.Mobile.Common.Utils
{
    public static class GeoUtility
    {
        /// <summary>
        /// A coordinate within the latitude and longitude ranges; 0/0 is how the app marks a missing
        /// coordinate, so it is not valid.
        /// </summary>
        public static bool IsValidGeoCoordinate(decimal latitude, decimal longitude)
        {
            return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180
                   && !(latitude == 0 && longitude == 0);
        }
    }
}
