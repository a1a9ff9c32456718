namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The older position also tells how many satellites the fix used (the current one, linked from 020, does not).
    /// </summary>
    public partial interface IGpsPosition
    {
        int SatellitesInViewCount { get; }
    }
}
