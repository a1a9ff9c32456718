/*
 * Area given by centre coordinates and a float radius, with a GeofenceType of Enter or Exit.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IGeofence
    {
        double Longitude { get; }

        double Latitude { get; }

        float Radius { get; }

        GeofenceType Type { get; }
    }
}
