namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// State of the M4A GPS as its Android provider (Pelbevio.Mobile.Gps) sets it. The presenters read some
    /// of these states under other names; those names are aliases of the state they mean.
    /// </summary>
    public enum GpsState
    {
        Unknown,
        Fix,
        NoFix,
        InvalidHardwareError,
        SearchingForLocation,
        SearchingForGpsFix,

        // The provider is switched off.
        Disabled = InvalidHardwareError,

        // No new position within the lock time: the last one is not confirmed.
        NotVerified = SearchingForLocation,
        SignalNotAvailable = SearchingForLocation,
        Acquiring = SearchingForGpsFix,
        // The names the service's GPS notification reads (012).
        Good = Fix,
        Bad = NoFix,
        Off = InvalidHardwareError,
        TimeOut = SearchingForLocation,
        Ok = 6,
        Updating,
        SensorUnavailable,
    }
}
