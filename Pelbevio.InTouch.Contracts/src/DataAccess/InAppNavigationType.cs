namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// The In-App navigation type.
    /// </summary>
    public enum InAppNavigationType
    {
        /// <summary>
        /// Unspecified navigation, no action.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Navigates to Tours page.
        /// </summary>
        Tours = 1,

        /// <summary>
        /// Navigates to Messages page.
        /// </summary>
        Messages = 2,

        /// <summary>
        /// Navigates to Checklist page.
        /// </summary>
        Checklists = 3,

        /// <summary>
        /// Navigates to Settigs page.
        /// </summary>
        Settings = 4,

        /// <summary>
        /// Navigates to TourStops page.
        /// </summary>
        TourStops = 5,

        /// <summary>
        /// Navigates to TourStopDetails page.
        /// </summary>
        TourStopDetails = 6,

        /// <summary>
        /// Navigates to Navigation page.
        /// </summary>
        Navigation = 7,
        Documents = 8,
        Startup = 9,
        Tour = TourStops,
        Stop = TourStopDetails,
        ExternalNavigation = Navigation,
    }
}
