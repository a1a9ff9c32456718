namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Type of the string.
    /// </summary>
    public enum StringType
    {
        /// <summary>
        /// A loading station is represeted.
        /// </summary>
        LoadingStation,

        /// <summary>
        /// An unloading station is represented.
        /// </summary>
        UnloadingStation,

        /// <summary>
        /// A logical true is represented.
        /// </summary>
        LogicalTrueString,

        /// <summary>
        /// A logical false is reprensented.
        /// </summary>
        LogicalFalseString,
        Loading,
        Unloading,
        Source,
        Target,
        LoadPoint = LoadingStation,
        UnloadPoint = UnloadingStation,
        Yes = LogicalTrueString,
        No = LogicalFalseString,
    }
}
