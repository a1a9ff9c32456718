namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Type of the geofence action.
    /// </summary>
    public enum GeofenceActionKind
    {
        /// <summary>
        /// The geofence arrived action.
        /// </summary>
        GeofenceArrived,

        /// <summary>
        /// The geofence depart action.
        /// </summary>
        GeofenceDepartured,
        Entering = GeofenceArrived,
        Arrival = GeofenceArrived,
        Leaving = GeofenceDepartured,
        Departure = GeofenceDepartured,
    }
}
