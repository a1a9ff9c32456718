/*
 * Read-only contract for the app's configuration, serialized with Json.NET: each property carries
 * [JsonProperty] under opt-in member serialization. The two methods at the end are not serialized.
 * The interface extends IStationConfiguration, so the object carries station settings itself.
 * TransportTypeConfiguration holds further station configurations, and ChecklistDefinitions holds
 * the IChecklist entries that the many long checklist numbers sit beside.
 */
using System;
using Newtonsoft.Json;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

using System.ComponentModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Under MemberSerialization.OptIn, a property without [JsonProperty] is left out of the JSON,
	/// so a new setting needs the attribute before it reaches the serialized form.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IInTouchConfiguration : IStationConfiguration
	{
		[JsonProperty]
		bool ApplicationAutostart { get; }

		[JsonProperty]
		bool HideDrivingPeriods { get; }

		[JsonProperty]
		bool AutomaticallyDeactiveGpsPositionInStandby { get; }

		/// <summary>
		/// Json.NET writes a TimeSpan in its constant "c" text form, so 90 seconds becomes
		/// "00:01:30"; DataTransportTimeSpan below is written the same way.
		/// </summary>
		[JsonProperty]
		TimeSpan SaveLocationMessagesTimeSpan { get; }

		[JsonProperty]
		TimeSpan DataTransportTimeSpan { get; }

		[JsonProperty]
		bool SaveVehicleId { get; }

		[JsonProperty]
		bool SaveVehiclePersonalIdentificationNumber { get; }

		[JsonProperty]
		bool ReassociateCompany { get; }

		// Whether the driver may quit the app from its menu (M4A).
		[JsonProperty]
		bool AllowApplicationExit { get; }

		[JsonProperty]
		bool ForceTourAccept { get; }

		[JsonProperty]
		bool TourOrderCanChange { get; }

		[JsonProperty]
		bool StationsCanReorder { get; }

		[JsonProperty]
		bool TourResetEnabled { get; }

		[JsonProperty]
		bool TourIncompleteFinishEnabled { get; }

		[JsonProperty]
		bool StrictStatusOrder { get; }

		[JsonProperty]
		bool ShowFinishedStation { get; }

		[JsonProperty]
		DrivingStateAction DrivingActionTourStart { get; }

		[JsonProperty]
		DrivingStateAction DrivingActionArrival { get; }

		[JsonProperty]
		DrivingStateAction DrivingActionLoadingStart { get; }

		[JsonProperty]
		DrivingStateAction DrivingActionLoadingEnd { get; }

		[JsonProperty]
		DrivingStateAction DrivingActionDeparture { get; }

		[JsonProperty]
		DrivingStateAction DrivingActionTourEnd { get; }

		[JsonProperty]
		ActionTrigger WeightReturnLoadingAction { get; }

		[JsonProperty]
		ActionTrigger WeightReturnUnloadingAction { get; }

		[JsonProperty]
		long TourStartChecklistNumber { get; }

		[JsonProperty]
		long TourEndChecklistNumber { get; }

		[JsonProperty]
		string[] MessageTemplates { get; }

		/// <summary>
		/// An array of an interface type serializes from the concrete objects, but reading it back
		/// needs a converter or type name handling, because Json.NET cannot create an interface
		/// instance.
		/// </summary>
		[JsonProperty]
		IProblemMessage[] ProblemMessagesConfiguration { get; }

		[JsonProperty]
		string[] ProblemMessages { get; }

		[JsonProperty]
		bool ReturnOfWeightSetManual { get; }

		[JsonProperty]
		bool TakePicture { get; }

		[JsonProperty]
		bool PictureFromGallery { get; }

		[JsonProperty]
		bool AttachDocument { get; }

		[JsonProperty]
		bool ScanDocument { get; }

		[JsonProperty]
		bool AllowToSelectMessagesForProblems { get; }

		[JsonProperty]
		bool StationCanBeReset { get; }

		[JsonProperty]
		bool CreatingPositionsAllowed { get; }

		[JsonProperty]
		string[] Articles { get; }

		[JsonProperty]
		string[] Packages { get; }

		/// <summary>
		/// SsccConfigurationActive sits beside the per-direction flags
		/// SsccConfigurationLoadingActive and SsccConfigurationUnloadingActive further down.
		/// </summary>
		[JsonProperty]
		bool SsccConfigurationActive { get; }

		[JsonProperty]
		ISccConfiguration[] SsccLoadingConfiguration { get; }

		[JsonProperty]
		ISccConfiguration[] SsccUnloadingConfiguration { get; }

		[JsonProperty]
		bool CreatingSsccOnDeviceAllowed { get; }

		[JsonProperty]
		RoutingBy RoutingBy { get; }

		[JsonProperty]
		ActionTrigger FormUnLoadingAction { get; }

		[JsonProperty]
		ActionTrigger FormLoadingAction { get; }

		[JsonProperty]
		bool FormSetManual { get; }

		[JsonProperty]
		bool FormMustBeCompleted { get; }

		[JsonProperty]
		ActionTrigger HtmlReportUnloadingAction { get; }

		[JsonProperty]
		ActionTrigger HtmlReportLoadingAction { get; }

		[JsonProperty]
		bool HtmlReportSetManual { get; }

		[JsonProperty]
		bool SetArrivalAutomatically { get; }

		[JsonProperty]
		bool SetDepartureAutomatically { get; }

		[JsonProperty]
		bool IndividualStations { get; }

		[JsonProperty]
		bool IndividualStationsRequestTimes { get; }

		[JsonProperty]
		int RadiusAroundTheStation { get; }

		[JsonProperty]
		UserRights UserRightArrival { get; }

		[JsonProperty]
		UserRights UserRightBeginLoadingUnloading { get; }

		[JsonProperty]
		UserRights UserRightEndLoadingUnloading { get; }

		[JsonProperty]
		UserRights UserRightDeparture { get; }

		/// <summary>
		/// Field 1 and field 2 each take three settings: a FormWriteBackCarLo number, a name shown
		/// on the device and a required flag.
		/// </summary>
		[JsonProperty]
		int FormWriteBackCarLoField1 { get; }

		[JsonProperty]
		string FormNameOnDeviceField1 { get; }

		[JsonProperty]
		bool FormField1Required { get; }

		[JsonProperty]
		int FormWriteBackCarLoField2 { get; }

		[JsonProperty]
		string FormNameOnDeviceField2 { get; }

		[JsonProperty]
		bool FormField2Required { get; }

		[JsonProperty]
		Level LogLevel { get; }

		[JsonProperty]
		int MaxLogSize { get; }

		[JsonProperty]
		IChecklist[] ChecklistDefinitions { get; }

		[JsonProperty]
		long[] GeneralChecklistsNumbers { get; }

		[JsonProperty]
		ActionTrigger LoadingUnitReportUnloadingAction { get; }

		[JsonProperty]
		ActionTrigger LoadingUnitReportLoadingAction { get; }

		[JsonProperty]
		SignatureMode LoadingUnitReportSignatureModeUnloading { get; }

		[JsonProperty]
		SignatureMode LoadingUnitReportSignatureModeLoading { get; }

		[JsonProperty]
		bool LoadingUnitReportSetManual { get; }

		/// <summary>
		/// These are further IStationConfiguration objects, beside the station settings this
		/// interface itself implements.
		/// </summary>
		[JsonProperty]
		IStationConfiguration[] TransportTypeConfiguration { get; }

		[JsonProperty]
		PositionChecklistDisplay ChecklistPositionLoadingDisplayType { get; }

		[JsonProperty]
		PositionChecklistDisplay ChecklistPositionUnloadingDisplayType { get; }

		/// <summary>
		/// [DefaultValue(true)] matters to Json.NET only through DefaultValueHandling. Under Ignore
		/// a true value is left out of the JSON, and under Populate a missing value reads back as
		/// true instead of false. SsccConfigurationLoadingActive, SsccConfigurationUnloadingActive
		/// and ActivateTour follow the same rule.
		/// </summary>
		[JsonProperty]
		[DefaultValue(true)]
		bool ShowTourTimes { get; }

		[JsonProperty]
		IInTouchLink[] LinksCommon { get; }

		[JsonProperty]
		bool OptionalSsccViewUnloading { get; }

		[JsonProperty]
		[DefaultValue(true)]
		bool SsccConfigurationLoadingActive { get; }

		[JsonProperty]
		[DefaultValue(true)]
		bool SsccConfigurationUnloadingActive { get; }

		[JsonProperty]
		IInTouchDocumentCategoryAssignment[] DocumentCategoryAssignments { get; }

		[JsonProperty]
		long LoginChecklistNumber { get; }
		
		[JsonProperty]
		NavigationAppOption NavigationAppOption { get; }

		[JsonProperty]
		[DefaultValue(true)]
		bool ActivateTour { get; }

		/// <summary>
		/// The nullable parameter lets a caller pass no type at all; a given number is a long, like
		/// IStationConfiguration.TypeNumber.
		/// </summary>
		IStationConfiguration GetStationConfiguration(long? stationType);

		/// <summary>
		/// Takes a long, like TourStartChecklistNumber or LoginChecklistNumber, and returns an
		/// IChecklist, the element type of ChecklistDefinitions.
		/// </summary>
		IChecklist GetChecklistByNumber(long number);
	}
}
