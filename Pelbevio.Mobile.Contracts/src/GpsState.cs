namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// None is the default value, so an unset state reads as None.
    /// </summary>
    public enum GpsState
    {
        /// <summary>
        ///     Waiting new messages.
        /// </summary>
        None,

        /// <summary>
        ///     The GPS function is turned off. GPS events fires 1 time.
        /// </summary>
        Off,

        /// <summary>
        ///     The GPS function is turned on. GPS events fires 1 time.
        /// </summary>
        On,
        /// <summary>
        /// Later states are separate from Off so callers can tell denied permission and a missing
        /// fix apart from a disabled GPS.
        /// </summary>
        PositionUnavailable,
        Unauthorized,
        MonitoringStopped,
        Disabled = Off,
        PermissionNotGranted = Unauthorized,
        GpsInTime = On,
        // Stopped in standby when the configuration turns GPS off there.
        GpsPower = MonitoringStopped,
    }
}
