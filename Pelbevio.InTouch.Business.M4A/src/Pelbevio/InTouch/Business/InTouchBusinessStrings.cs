namespace Pelbevio.InTouch.Business
{
    /// <summary>
    /// BusinessStrings
    /// </summary>
    public static class InTouchBusinessStrings
    {
        /// <summary>
        /// Is send for show che ckcklist by Id.
        /// </summary>
        public const string TourIdTag = "Pelbevio.InTouch.Presentation.M4A.TourId";

        public const string MessageIdTag = "Pelbevio.InTouch.Presentation.M4A.MessageId";

        /// <summary>
        /// Is send for show checklist by TransferStationId.
        /// </summary>
        public const string StationIdTag = "Pelbevio.InTouch.Presentation.M4A.StationId";

        /// <summary>
        /// Is send for show checklist by checklist number.
        /// </summary>
        public const string ChecklistNumberTag = "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber";

        public const string ChecklistItemNumberTag = "Pelbevio.InTouch.Presentation.M4A.ChecklistitemNumber";

        /// <summary>
        /// Is send for show checklist by status.
        /// </summary>
        public const string TourStatusTag = "Pelbevio.InTouch.Presentation.M4A.TourStatus";

        /// <summary>
        /// Is send for show checklist by status.
        /// </summary>
        public const string StationStausTag = "Pelbevio.InTouch.Presentation.M4A.StationStaus";

        public const string FileIdTag = "Pelbevio.InTouch.Presentation.M4A.FileId";

        /// <summary>
        /// Together with StorageTypeTag this selects the stored checklist or signature; the
        /// presenter puts the station id here.
        /// </summary>
        public const string StorageIdTag = "Pelbevio.InTouch.Presentation.M4A.StorageIdTag";

        public const string StorageTypeTag = "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag";

        /// <summary>
        /// File path for choicien option of visible keyboard.
        /// </summary>
        public const string OptionKeyboardIsVisible = "KeyboardIsVisible";
    }
}
