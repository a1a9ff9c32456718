/*
 * Holds the settings sent to a device; most setters are private, so values come only from code
 * inside the class or from a deserializer able to reach private setters. Two lookups read these
 * settings without changing them: GetStationConfiguration picks a per-type station configuration
 * from TransportTypeConfiguration and otherwise falls back to this object, while
 * GetChecklistByNumber searches ChecklistDefinitions by Number. Because neither lookup holds
 * state, they can be called in any order once the object is filled.
 */
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Contracts.Logger;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    /// <summary>
    /// Device configuration sent to the app; it also serves as its own default station
    /// configuration when no transport type matches.
    /// </summary>
    public sealed class InTouchConfiguration : StationConfiguration, IInTouchConfiguration
    {
        public bool ApplicationAutostart { get; private set; }

        public bool HideDrivingPeriods { get; private set; }

        public bool AutomaticallyDeactiveGpsPositionInStandby { get; private set; }

        /// <summary>
        /// Like DataTransportTimeSpan, this is TimeSpan.Zero when never set; no minimum or maximum
        /// is enforced here.
        /// </summary>
        public TimeSpan SaveLocationMessagesTimeSpan { get; private set; }

        public TimeSpan DataTransportTimeSpan { get; private set; }

        public bool SaveVehicleId { get; private set; }

        public bool SaveVehiclePersonalIdentificationNumber { get; private set; }

        public bool ReassociateCompany { get; private set; }

        public bool AllowApplicationExit { get; private set; }

        public bool ForceTourAccept { get; private set; }

        public bool TourOrderCanChange { get; private set; }

        public bool StationsCanReorder { get; private set; }

        public bool TourResetEnabled { get; private set; }

        public bool TourIncompleteFinishEnabled { get; private set; }

        public bool StrictStatusOrder { get; private set; }

        /// <summary>
        /// ShowFinishedStation and HideFinishedStation are stored as two separate flags, and this
        /// class does nothing to keep them consistent with each other.
        /// </summary>
        public bool ShowFinishedStation { get; private set; }

        public bool HideFinishedStation { get; private set; }

        /// <summary>
        /// The six driving actions are independent values, one per tour or station step, and this
        /// class applies none of them itself.
        /// </summary>
        public DrivingStateAction DrivingActionTourStart { get; private set; }

        public DrivingStateAction DrivingActionArrival { get; private set; }

        public DrivingStateAction DrivingActionLoadingStart { get; private set; }

        public DrivingStateAction DrivingActionLoadingEnd { get; private set; }

        public DrivingStateAction DrivingActionDeparture { get; private set; }

        public DrivingStateAction DrivingActionTourEnd { get; private set; }

        public ActionTrigger WeightReturnLoadingAction { get; private set; }

        public ActionTrigger WeightReturnUnloadingAction { get; private set; }

        /// <summary>
        /// Checklist numbers such as this one are resolved through GetChecklistByNumber, which
        /// returns null for a number that has no definition, so a stored number alone does not
        /// guarantee a checklist exists.
        /// </summary>
        public long TourStartChecklistNumber { get; private set; }

        public long TourEndChecklistNumber { get; private set; }

        /// <summary>
        /// Array properties like this one stay null when never filled, not empty, so readers must
        /// allow for null.
        /// </summary>
        public string[] MessageTemplates { get; private set; }

        public string[] ProblemMessages { get; private set; }

        /// <summary>
        /// Filled by the JSON converter, which maps IProblemMessage to ProblemMessage.
        /// </summary>
        public IProblemMessage[] ProblemMessagesConfiguration { get; private set; }

        public bool ReturnOfWeightSetManual { get; private set; }

        public bool TakePicture { get; private set; }

        public bool PictureFromGallery { get; private set; }

        public bool AttachDocument { get; private set; }

        public bool ScanDocument { get; private set; }

        public bool AllowToSelectMessagesForProblems { get; private set; }

        public bool StationCanBeReset { get; private set; }

        /// <summary>
        /// Unlike most settings here, this one and the SSCC settings below have public setters and
        /// can be changed after loading.
        /// </summary>
        public bool CreatingPositionsAllowed { get; set; }

        public string[] Articles { get; private set; }

        public string[] Packages { get; private set; }

        public bool SsccConfigurationActive { get; set; }

        public ISccConfiguration[] SsccLoadingConfiguration { get; set; }

        public ISccConfiguration[] SsccUnloadingConfiguration { get; set; }

        public bool CreatingSsccOnDeviceAllowed { get; set; }

        public RoutingBy RoutingBy { get; private set; }

        public ActionTrigger FormUnLoadingAction { get; private set; }

        public ActionTrigger FormLoadingAction { get; private set; }

        public bool FormSetManual { get; private set; }

        public bool FormMustBeCompleted { get; private set; }

        public ActionTrigger HtmlReportUnloadingAction { get; private set; }

        public ActionTrigger HtmlReportLoadingAction { get; private set; }

        public bool HtmlReportSetManual { get; private set; }

        public bool SetArrivalAutomatically { get; private set; }

        public bool SetDepartureAutomatically { get; private set; }

        public bool IndividualStations { get; private set; }

        public bool IndividualStationsRequestTimes { get; private set; }

        /// <summary>
        /// Stored as given; zero or negative values are not rejected here.
        /// </summary>
        public int RadiusAroundTheStation { get; private set; }

        public UserRights UserRightArrival { get; private set; }

        public UserRights UserRightBeginLoadingUnloading { get; private set; }

        public UserRights UserRightEndLoadingUnloading { get; private set; }

        public UserRights UserRightDeparture { get; private set; }

        /// <summary>
        /// Form fields 1 and 2 each carry their own number, device name and required flag, and the
        /// two sets are stored independently.
        /// </summary>
        public int FormWriteBackCarLoField1 { get; private set; }

        public string FormNameOnDeviceField1 { get; private set; }

        public bool FormField1Required { get; private set; }

        public int FormWriteBackCarLoField2 { get; private set; }

        public string FormNameOnDeviceField2 { get; private set; }

        public bool FormField2Required { get; private set; }

        public Level LogLevel { get; private set; }

        public int MaxLogSize { get; private set; }

        /// <summary>
        /// May be null after deserialization if the JSON omits it; GetChecklistByNumber handles
        /// that.
        /// </summary>
        public IChecklist[] ChecklistDefinitions { get; private set; }

        /// <summary>
        /// Each number here can be passed to GetChecklistByNumber; numbers with no matching
        /// definition come back as null.
        /// </summary>
        public long[] GeneralChecklistsNumbers { get; private set; }

        public ActionTrigger LoadingUnitReportUnloadingAction { get; private set; }

        public ActionTrigger LoadingUnitReportLoadingAction { get; private set; }

        public bool LoadingUnitReportSetManual { get; private set; }

        public SignatureMode LoadingUnitReportSignatureModeUnloading { get; private set; }

        public SignatureMode LoadingUnitReportSignatureModeLoading { get; private set; }

        /// <summary>
        /// Per-transport-type overrides, matched on TypeNumber; looked up by
        /// GetStationConfiguration.
        /// </summary>
        public IStationConfiguration[] TransportTypeConfiguration { get; private set; }

        public PositionChecklistDisplay ChecklistPositionLoadingDisplayType { get; private set; }

        public PositionChecklistDisplay ChecklistPositionUnloadingDisplayType { get; private set; }

        public bool ShowTourTimes { get; private set; }

        public IInTouchLink[] LinksCommon { get; private set; }

        public bool OptionalSsccViewUnloading { get; private set; }

        public bool SsccConfigurationLoadingActive { get; private set; }

        public bool SsccConfigurationUnloadingActive { get; private set; }

        public IInTouchDocumentCategoryAssignment[] DocumentCategoryAssignments { get; private set; }

        /// <summary>
        /// Resolved the same way as the tour checklists, through GetChecklistByNumber.
        /// </summary>
        public long LoginChecklistNumber { get; private set; }

        public NavigationAppOption NavigationAppOption { get; private set; }

        public bool ActivateTour { get; private set; }

        /// <summary>
        /// A null, zero or negative station type yields this object, and so does a type with no
        /// matching entry or a null TransportTypeConfiguration. The result is never null.
        /// </summary>
        public IStationConfiguration GetStationConfiguration(long? stationType)
        {
            // For example, a stationType of 0 or -3 returns this at once without touching
            // TransportTypeConfiguration, while a stationType of 7 goes on to the search; the
            // HasValue test comes first, so a null value never reaches the comparison.
            if (!stationType.HasValue || stationType <= 0)
            {
                // Returning this works because the class itself inherits StationConfiguration, so
                // the whole device configuration serves as the station configuration.
                return this;
            }

            // If two entries share a TypeNumber, the first one wins.
            return TransportTypeConfiguration?.FirstOrDefault(c => c.TypeNumber == stationType) ?? this;
        }

        /// <summary>
        /// Returns null when no definitions are loaded or when no checklist has this number.
        /// Callers must check for null.
        /// </summary>
        public IChecklist GetChecklistByNumber(long number)
        {
            // The check stops FirstOrDefault from being called on a null array, which would throw
            // an ArgumentNullException.
            if (ChecklistDefinitions == null)
            {
                return null;
            }

            // If numbers repeat, the first definition wins.
            return ChecklistDefinitions.FirstOrDefault(c => c.Number == number);
        }
    }
}
