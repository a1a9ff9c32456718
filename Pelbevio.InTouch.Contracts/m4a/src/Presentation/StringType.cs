namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the local PCL string types.
    /// </summary>
    public enum StringType
    {
        /// <summary>
        /// The local string for a loading station.
        /// </summary>
        LoadingStation,

        /// <summary>
        /// The local string for an unloading station.
        /// </summary>
        UnloadingStation,

        /// <summary>
        /// The local string for logical true.
        /// </summary>
        LogicalTrueString,

        /// <summary>
        /// The local string for logical false.
        /// </summary>
        LogicalFalseString,
        Loading = LoadingStation,
        Unloading = UnloadingStation,
        YES = LogicalTrueString,
        NO = LogicalFalseString,
        LoadingDescription,
        UnloadingDescription,
        Delivery,
        Freight,
    }
}
