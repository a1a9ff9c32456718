namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// Which boundary crossing triggers the geofence; the geofence manager names them Ingoing and Outgoing.
    /// </summary>
    public enum GeofenceType
    {
        Enter,
        Exit,
        Ingoing = Enter,
        Outgoing = Exit,
    }
}
