namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Type of the barcode action.
    /// </summary>
    public enum BarcodeNotificationKind
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Unknown,

        /// <summary>
        /// The no active SSCC action.
        /// </summary>
        NoActive,

        /// <summary>
        /// The SSCC was found action.
        /// </summary>
        Found,

        /// <summary>
        /// The no configuration for SSCC action.
        /// </summary>
        NoConfiguration,

        /// <summary>
        /// The SSCC already scanned action.
        /// </summary>
        AlreadyScanned,

        /// <summary>
        /// The SSCC added action.
        /// </summary>
        Added,

        /// <summary>
        /// The SSCC already added action.
        /// </summary>
        AlreadyAdded,

        /// <summary>
        /// The scanning of SSCC not possible, because status of station is not set to started.
        /// </summary>
        StationNotStarted,

        /// <summary>
        /// The scanning of SSCC not possible, because no station available.
        /// </summary>
        NoStation,

        /// <summary>
        /// The No master label was scanned why not needed on loading.
        /// </summary>
        NoMasterLabel,

        /// <summary>
        /// The master label was missed on scan while loading
        /// </summary>
        MasterLabelLoading,

        /// <summary>
        /// The master label was missed on scan while unloading
        /// </summary>
        MasterLabelUnLoading,
        MasterLabelConfigured,
        MasterLabelAlreadyConfiugred,
        // A master label scanned at a loading stop: the collector keeps the master and its page gathers the pallets.
        StartFromUnloading = MasterLabelConfigured,
        NotFound = Unknown,
        NoMasterScanned = Unknown,
        NoActiveTour = NoActive,
        NoTourFound = NoActive,
        Confirm = Found,
        NotConfigured = NoConfiguration,
        NoScanCode = NoConfiguration,
        DuplicateScanned = AlreadyScanned,
        AlreadyDone = AlreadyScanned,
        Embedded = Added,
        Done = Added,
        EmbeddedDuplicate = AlreadyAdded,
        CodeAlreadKnown = AlreadyAdded,
        ScanningNotAllowed = StationNotStarted,
        NotLinked = NoStation,
        NoValidStation = NoStation,
        MasterLabelNotConfigured = NoMasterLabel,
        MasterNotFound = NoMasterLabel,
        MasterAssigned = MasterLabelAlreadyConfiugred,
    }
}
