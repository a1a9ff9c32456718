namespace Pelbevio.Mobile.Common.Utils
{
    public static class GeoUtility
    {
        /// <summary>
        /// A coordinate within the latitude and longitude ranges. A navigation target marks a missing
        /// coordinate as -1 (NavigationTarget.FromStation), and 0/0 is no position either, so neither is valid.
        /// </summary>
        public static bool IsValidGeoCoordinate(decimal latitude, decimal longitude)
        {
            return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180
                   && latitude != -1 && longitude != -1
                   && !(latitude == 0 && longitude == 0);
        }
    }
}
