/*
 * Turns a GPS position into a nullable decimal latitude and longitude pair, or null when no
 * position is given.
 */
namespace Pelbevio.Mobile.Contracts
{
    public static class Extensions
    {
        public static (decimal Latitude, decimal Longitude)? ToTuple(this IGpsPosition position)
        {
            // Casting double to decimal throws OverflowException for NaN, infinity or values
            // beyond the decimal range.
            return position != null ? ((decimal)position.Latitude, (decimal)position.Longitude) : ((decimal, decimal)?)null; // invalid position value
        }
    }
}
