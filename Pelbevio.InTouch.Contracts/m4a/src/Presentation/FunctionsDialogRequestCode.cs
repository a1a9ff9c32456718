using System.ComponentModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Identifiers for request codes - used for results of sub-dialogs
    /// </summary>
    public enum FunctionsDialogRequestCode
    {
        /// <summary>
        /// Zero is the enum default and is hidden from IntelliSense, so an unset code never matches
        /// a real dialog.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        None = 0,

        /// <summary>
        /// Values are passed as plain int request codes, so keep them stable and distinct.
        /// </summary>
        Gallery = 1001,

        Camera = 1002,

        Signature = 1003,

        Weight = 1004,

        Problem = 1005,

        Reset = 1006,

        SwapNumber = 1007,

        Report = 1008,

        Checklist = 1009,

        LoadingUnits = 1010,
        OpenGallery = Gallery,
        GalleryPicturePicked = Gallery,
        TakePicture = Camera,
        CameraPicturePicked = Camera,
        SetWeight = Weight,
        LoadingUnitsReport = LoadingUnits,
        ShowMessages = 1011,
        RequestFunctionsMenu = 1012,
        // The names of the station details' functions (012).
        PictureTakeRequest = Gallery,
        CameraTakeRequest = Camera,
        Problems = ShowMessages,
        Return = Reset,
        WorkStart = RequestFunctionsMenu,
        // The report page's send (012 ReportActivity).
        SendReportRequest = 1013,
    }
}
