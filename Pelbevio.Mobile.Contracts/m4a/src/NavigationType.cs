namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The navigation apps a stop can be sent to; BaseNavigator (the system's geo intent) is always there,
    /// so it is the default of a stored choice.
    /// </summary>
    public enum NavigationType
    {
        BaseNavigator,
        GoogleMaps,
        MapsGo,
        Copilot,
        Sygic,
    }
}
