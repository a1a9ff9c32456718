/*
 * Drives the detail screen for one station of a tour and keeps it in step with the tour, the
 * client configuration and the user's actions. Update is the central refresh. It runs on show,
 * after synchronisation or a new file, after navigation and after each dialog result, and it
 * recomputes the previous and next stations, the swap-number form settings, the functions menu,
 * the status buttons and the position checklist. A status change requested from the screen either
 * goes straight to SetStationsStatus or waits for the swap-number form, whose return handler
 * applies the status and refreshes. Sub-interactions are fetched in the constructor, except the
 * swap-number and weight dialogs, which are fetched on first use. The navigation service is bound
 * at construction and is usable only between OnServiceConnect and OnServiceDisconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	public class M4AStationDetailsPresenter : M4ATourPresenterBase
	{
		/// <summary>
		/// Request code passed to StartCameraInteraction when a checklist item asks for a photo; it
		/// must stay different from ChecklistSignatureRequestCode.
		/// </summary>
		private const int ChecklistCameraRequestCode = 201602151;

		/// <summary>
		/// Request code passed to StartInteraction when a checklist item asks for a signature.
		/// </summary>
		private const int ChecklistSignatureRequestCode = 201602152;

		private readonly IStationDetailInteraction stationDetailInteraction;

		private readonly IFunctionsDialogInteraction functionsDialogInteraction;

		/// <summary>
		/// Neighbour of currentStation in Tour.OrderedStations, recomputed by Update; null when
		/// currentStation is the last station or is null.
		/// </summary>
		private IPresentationStation nextStation;

		/// <summary>
		/// Neighbour before currentStation, recomputed by Update; null at the first station or when
		/// no station is shown.
		/// </summary>
		private IPresentationStation previousStation;

		private IPresentationStation currentStation;

		/// <summary>
		/// Starts as the bundle handed to this screen and is replaced by a station bundle on each
		/// Update with a non-null station; it is returned by GetParameterBundle and handed to the
		/// camera, report and loading-units interactions.
		/// </summary>
		private object parameters;

		/// <summary>
		/// Null until OnServiceConnect delivers the service and again after OnServiceDisconnect;
		/// external navigation does nothing while it is null.
		/// </summary>
		private IExternalApps externalApps;

		private ISwapNumberInteraction swapNumberInteraction;

		private IWeightReturnInteraction weightReturnInteraction;

		/// <summary>
		/// Form settings for loading stations, rebuilt by every Update; StationStatus is set on it
		/// just before each Show call.
		/// </summary>
		private SwapNumberConfig configLoading;

		private SwapNumberConfig configUnloading;

		/// <summary>
		/// Menu entries built by PrepareItemsList on each Update; the list order is the menu order,
		/// and an empty list disables the functions button.
		/// </summary>
		private List<FunctionsDialogRequestCode> functionsItemList;

		/// <summary>
		/// Written only as the out argument of IsHtmlReportAvailable. Because of the short-circuit
		/// in PrepareItemsList, it keeps its last value when HtmlReportSetManual is off.
		/// </summary>
		private string reportName;

		/// <summary>
		/// The station detail interaction must be fetched before its events are wired. BindService
		/// comes last; the service instance arrives later through OnServiceConnect.
		/// </summary>
		public M4AStationDetailsPresenter( Mobile.Contracts.M4A.IM4AInteraction interaction, Mobile.Contracts.M4A.IM4AServiceProvider serviceProvider ) : base( interaction, serviceProvider )
		{
			var sdi = interaction.GetSubInteraction<IStationDetailInteraction>();
			stationDetailInteraction = sdi;
			parameters = interaction.GetParameterBundle();
			sdi.DirectStationStatus += StationDetailInteractionDirectStationStatus;
			sdi.RequestNextStationActivation += StationDetailInteractionRequestNextStationActivation;
			sdi.RequestPrevStationActivation += StationDetailInteractionRequestPrevStationActivation;
			sdi.RequestStationActivation += StationDetailInteractionRequestStationActivation;
			sdi.RequestExternalNavigation += StationDetailInteractionRequestExternalNavigation;
			sdi.FunctionsRequest += StationDetailInteractionOnFunctionsRequest;

			// Photo and signature requests from items of the position checklist are raised by the
			// station detail interaction, not by a separate checklist interaction.
			sdi.SignatureRequest += ChecklistInteractionOnSignatureRequest;
			sdi.TakePictureRequest += ChecklistInteractionOnTakePictureRequest;

			var fdi = interaction.GetSubInteraction<IFunctionsDialogInteraction>();
			functionsDialogInteraction = fdi;

			fdi.FunctionsItemRequest += FunctionsDialogFragmentOnItemRequest;
			fdi.FunctionsItemResult += FunctionsDialogInteractionOnFunctionsItemResult;
			BindService<IExternalApps>();
		}

		public event EventHandler<StationEventArgs> RequestStationActivation;

		/// <summary>
		/// Fetched lazily, and ReturnValue is subscribed only on the fetch that finds a non-null
		/// interaction, so the handler is attached once. A null result is not cached and is retried
		/// on the next access.
		/// </summary>
		private ISwapNumberInteraction SwapNumberInteraction
		{
			get
			{
				if( swapNumberInteraction == null )
				{
					swapNumberInteraction = GetSubInteraction<ISwapNumberInteraction>();
					if( swapNumberInteraction != null )
					{
						swapNumberInteraction.ReturnValue += SwapNumberInteractionOnReturnValue;
					}
				}
				return swapNumberInteraction;
			}
		}

		/// <summary>
		/// Same lazy pattern as SwapNumberInteraction; the entered weight comes back through
		/// WeightReturnInteractionOnReturnValue.
		/// </summary>
		private IWeightReturnInteraction WeightReturnInteraction
		{
			get
			{
				if( weightReturnInteraction == null )
				{
					weightReturnInteraction = GetSubInteraction<IWeightReturnInteraction>();
					if( weightReturnInteraction != null )
					{
						weightReturnInteraction.ReturnValue += WeightReturnInteractionOnReturnValue;
					}
				}
				return weightReturnInteraction;
			}
		}

		public void ShowStation( IPresentationStation station )
		{
			Update( station );
		}


		/// <summary>
		/// Detaches the handlers listed here and releases the navigation service before base
		/// disposal.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			stationDetailInteraction.DirectStationStatus -= StationDetailInteractionDirectStationStatus;
			stationDetailInteraction.RequestNextStationActivation -= StationDetailInteractionRequestNextStationActivation;
			stationDetailInteraction.RequestPrevStationActivation -= StationDetailInteractionRequestPrevStationActivation;
			stationDetailInteraction.RequestStationActivation -= StationDetailInteractionRequestStationActivation;
			stationDetailInteraction.FunctionsRequest -= StationDetailInteractionOnFunctionsRequest;

			functionsDialogInteraction.FunctionsItemRequest -= FunctionsDialogFragmentOnItemRequest;
			functionsDialogInteraction.FunctionsItemResult -= FunctionsDialogInteractionOnFunctionsItemResult;
			UnbindService( externalApps );

			base.Dispose( disposing );
		}

		protected override void OnServiceConnect( Type serviceType, object service )
		{
			base.OnServiceConnect( serviceType, service );
			// When the navigation service connects, the screen receives its list of navigation
			// apps so the user can choose one.
			if( typeof( IExternalApps ) == serviceType )
			{
				externalApps = (IExternalApps) service;
				stationDetailInteraction.SetNavigationList( externalApps.GetNavigationList() );
			}
		}

		protected override void OnServiceDisconnect( Type serviceType, object service )
		{
			base.OnServiceDisconnect( serviceType, service );
			if( typeof( IExternalApps ) == serviceType )
			{
				externalApps = null;
			}
		}

		protected override void SynchronizationOccurred()
		{
			// Sync callbacks can arrive off the UI thread, so the refresh is posted to it;
			// UpdateInteraction reads the current Station again rather than reusing
			// currentStation.
			RunOnUiThread( UpdateInteraction );
		}

		protected override void FileAdded()
		{
			RunOnUiThread( UpdateInteraction );
		}

		protected override object GetParameterBundle()
		{
			return parameters;
		}

		protected override void StatusPresenterFinished( object sender, EventArgs e )
		{
			base.StatusPresenterFinished( sender, e );

			// A missing configuration counts as "show finished stations", so auto-advance happens
			// only when the configuration turns it off. When that happens and the station is
			// finished, the next-station handler moves on; at the last station it does nothing.
			bool showFinishedStation = ClientConfiguration?.ShowFinishedStation ?? true;
			if( !showFinishedStation && currentStation.IsFinished() )
			{
				StationDetailInteractionRequestNextStationActivation( null, null );
			}
		}

		/// <summary>
		/// Refresh used after sync and file events. If no station is selected but a tour exists,
		/// the tour's first ordered station is shown instead; otherwise Update gets null.
		/// </summary>
		private void UpdateInteraction()
		{
			var station = Station;
			var tour = Tour;
			if( station == null && tour != null )
			{
				station = tour.OrderedStations.FirstOrDefault();
			}
			Update( station );
		}

		private void Update( IPresentationStation station )
		{
			if( stationDetailInteraction == null )
			{
				Log.ErrorFormat( "Update with null interactions" );
				return;
			}

			// Checklist edits are saved while the screen still shows the old station, before
			// currentStation and the neighbours are replaced.
			stationDetailInteraction.SavePositionChecklist();

			currentStation = station;
			previousStation = null;
			nextStation = null;

			// Form settings are rebuilt from the current configuration on each refresh, so a
			// configuration changed by sync takes effect here.
			PrepareSwapNumberConfig();

			// Tour is dereferenced even when station is null, so Update needs a loaded tour.
			IList<IPresentationStation> tourStations = Tour.OrderedStations;

			if( station != null )
			{
				// Position found by matching Id. With stations A, B and C and B selected, index is
				// 1, so A becomes previous and C becomes next. If the Id is not in the list, index
				// equals Count, so the last station becomes previous and there is no next.
				int index = tourStations.TakeWhile( s => s.Id != station.Id ).Count();
				parameters = CreateStationBundle( station );
				if( index > 0 )
				{
					previousStation = tourStations[index - 1];
				}
				if( index < tourStations.Count - 1 )
				{
					nextStation = tourStations[index + 1];
				}
			}

			stationDetailInteraction.NextPossible = nextStation != null;
			stationDetailInteraction.PrevPossible = previousStation != null;
			// Missing configuration means no manual weight entry.
			stationDetailInteraction.WeightSetManually = ClientConfiguration?.ReturnOfWeightSetManual ?? false;

			functionsItemList = PrepareItemsList();
			stationDetailInteraction.FunctionsEnabled = functionsItemList.Any();

			// Status buttons are enabled only when a station is shown and the station allows a
			// status change.
			bool editPossible = ( station != null ) && station.CanStationStatusChange();
			UpdateStatusButtons( editPossible );

			stationDetailInteraction.UpdateStation( station );

			// update data in Checklist
			if( station != null )
			{
				// The position checklist may be null when the station's configuration has no items
				// checklist for its type.
				IChecklist positionChecklist = GetPositionChecklist( station );

				stationDetailInteraction.UpdatePosition( station.Positions, positionChecklist, PostionStorageProvider );
			}
		}

		/// <summary>
		/// Picks the items checklist number by station type: the loading number only for Loading
		/// stations and the unloading number only for Unloading stations, each only when it is
		/// above zero. For example, a Loading station with LoadingItemsChecklistNumber 12 gets
		/// checklist 12. Other types, a missing configuration or zero numbers give null.
		/// </summary>
		private IChecklist GetPositionChecklist( IPresentationStation station )
		{
			var stationConfiguration = ClientConfiguration?.GetStationConfiguration( station.ConfigurationType );

			long checklistNumber = 0;
			if( stationConfiguration != null && stationConfiguration.LoadingItemsChecklistNumber > 0 && station.Type == StationType.Loading )
			{
				checklistNumber = stationConfiguration.LoadingItemsChecklistNumber;
			}
			else if( stationConfiguration != null && stationConfiguration.UnloadingItemsChecklistNumber > 0 && station.Type == StationType.Unloading )
			{
				checklistNumber = stationConfiguration.UnloadingItemsChecklistNumber;
			}

			if( checklistNumber > 0 )
			{
				return ClientConfiguration?.GetChecklistByNumber( checklistNumber );
			}

			return null;
		}

		/// <summary>
		/// Returns without changing any button when no station is shown or no configuration is
		/// loaded.
		/// </summary>
		private void UpdateStatusButtons( bool editPossible )
		{
			if( currentStation == null || ClientConfiguration == null )
			{
				return;
			}

			StationStatus status = currentStation.Status;
			bool strictStatusOrder = ClientConfiguration.GetStrictStatusOrderIntendedValue();

			// status is passed by ref, so each call sees whatever the previous call left in it.
			// The four calls follow the status sequence Arrival, begin, end, Departure and must
			// keep that order.
			stationDetailInteraction.StatusUserRightArrival = CalculateUserRight( editPossible, strictStatusOrder, ClientConfiguration.UserRightArrival, ref status, StationStatus.Arrival );
			stationDetailInteraction.StatusUserRightBeginLoadingUnloading = CalculateUserRight( editPossible, strictStatusOrder, ClientConfiguration.UserRightBeginLoadingUnloading, ref status, StationStatus.BeginLoadingUnloading );
			stationDetailInteraction.StatusUserRightEndLoadingUnloading = CalculateUserRight( editPossible, strictStatusOrder, ClientConfiguration.UserRightEndLoadingUnloading, ref status, StationStatus.EndLoadingUnloading );
			stationDetailInteraction.StatusUserRightDeparture = CalculateUserRight( editPossible, strictStatusOrder, ClientConfiguration.UserRightDeparture, ref status, StationStatus.Departure );
		}

		/// <summary>
		/// Runs the action for a menu entry; it is reached both from the functions dialog and
		/// directly from the detail screen.
		/// </summary>
		private void FunctionsDialogFragmentOnItemRequest( object sender, FunctionsDialogEventArgs eventArgs )
		{
			var request = eventArgs.FunctionsDialogRequest;

			switch( request )
			{
				case FunctionsDialogRequestCode.OpenGallery:
					functionsDialogInteraction.OpenGallery();
					break;
				case FunctionsDialogRequestCode.TakePicture:
					// With the system camera, the photo path comes from file storage, named after
					// the localized loading or unloading description; otherwise the in-app camera
					// interaction is started with the station bundle.
					if( functionsDialogInteraction.UseSystemCamera() )
					{
						functionsDialogInteraction.StartCamera( FileStorage.GetStoragePath( stationDetailInteraction.GetString(
							Station.Type == StationType.Loading ? StringType.LoadingDescription : StringType.UnloadingDescription
							), Station, FileType.StationPhoto ) );
					}
					else
					{
						StartInteraction( typeof( ICameraInteraction ), parameters );
					}
					break;
				case FunctionsDialogRequestCode.Signature:
					StartInteraction( typeof( ISignatureInteraction ), GetChecklistParameters() );
					break;
				case FunctionsDialogRequestCode.Report:
					StartInteraction( typeof( IReportInteraction ), parameters );
					break;
				case FunctionsDialogRequestCode.Checklist:
					StartInteraction( typeof( IChecklistInteraction ), GetChecklistParameters(), (int) FunctionsDialogRequestCode.Checklist );
					break;
				case FunctionsDialogRequestCode.ShowMessages:
					// A problem is reported only once; Update then refreshes the screen so it
					// shows the new state.
					if( !currentStation.ProblemReported.GetValueOrDefault() )
					{
						SetStationsStatus( new[] { currentStation }, StationStatus.ProblemReported, false );
						Update( currentStation );
					}
					break;
				case FunctionsDialogRequestCode.SetWeight:
					ShowWeightDialog();
					break;
				case FunctionsDialogRequestCode.SwapNumber:
					// The form opens with the station's current status, so its return handler sees
					// no status change and passes ignoreChecklist as true.
					if( currentStation.Type == StationType.Loading )
					{
						configLoading.StationStatus = currentStation.Status;
						SwapNumberInteraction.Show( configLoading );
					}
					else if( currentStation.Type == StationType.Unloading )
					{
						configUnloading.StationStatus = currentStation.Status;
						SwapNumberInteraction.Show( configUnloading );
					}
					break;
				case FunctionsDialogRequestCode.LoadingUnitsReport:
					StartInteraction( typeof( ILoadingUnitsInteraction ), parameters, (int) FunctionsDialogRequestCode.LoadingUnitsReport );
					break;
				case FunctionsDialogRequestCode.Reset:
					SetStationsStatus( new[] { currentStation }, StationStatus.Planned, false );
					break;
			}
		}

		/// <summary>
		/// Builds a bundle for the signature and checklist interactions. The checklist number is
		/// chosen by the type of Station, the storage id is the station Id as text, and the fixed
		/// integer tags are added as written. The local parameters variable shadows the field, so
		/// the field is left untouched.
		/// </summary>
		private object GetChecklistParameters()
		{
			IStationConfiguration stationConfig = ClientConfiguration.GetStationConfiguration( currentStation.ConfigurationType );
			var parameters = CreateStationBundle( Station );

			long stationChecklistNumber = Station.Type == StationType.Loading ? stationConfig.LoadingChecklistNumber : stationConfig.UnloadingChecklistNumber;
			BundleProxy.PutLong( parameters, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber", stationChecklistNumber );
			BundleProxy.PutInt( parameters, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag", 0 );
			BundleProxy.PutString( parameters, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag", Station.Id.ToString() );
			BundleProxy.PutInt( parameters, "Pelbevio.InTouch.Presentation.M4A.StationStaus", 6 );
			return parameters;
		}

		private void ShowWeightDialog()
		{
			// The dialog is preset with the station's current weight; the entered value comes back
			// through WeightReturnInteractionOnReturnValue.
			WeightReturnInteraction.CurrentValue = (decimal?) currentStation.Weight;
			WeightReturnInteraction.Show();
		}

		private void FunctionsDialogInteractionOnFunctionsItemResult( object sender, FunctionsDialogEventArgs functionsDialogEventArgs )
		{
			Log.DebugFormat( "FunctionsDialogInteractionOnFunctionsItemResult add new file functionsDialogEventArgs = {0} FunctionsDialogRequest = {1} currentStation = {2} Communication = {3}", functionsDialogEventArgs.FunctionsDialogRequest, functionsDialogEventArgs.Picture, currentStation, Communication );

			// If any of these is still null, the handler posts itself again to the UI thread and
			// returns. It keeps requeuing until all three are set.
			if( BundleProxy == null || Communication == null || currentStation == null )
			{
				RunOnUiThread( () => FunctionsDialogInteractionOnFunctionsItemResult( sender, functionsDialogEventArgs ) );
				return;
			}

			switch( functionsDialogEventArgs.FunctionsDialogRequest )
			{
				case FunctionsDialogRequestCode.OpenGallery:
					// A gallery image is stored from the bytes of PictureStream. Its description
					// is the StringType member name produced by string.Format. After the
					// asynchronous save, the continuation passes the stored result to ScanFile.
					FileStorage.AddNewFileAsync( currentStation.PresentationTour.CarloTourNr, currentStation.TaNr,
						string.Format( "{0}", currentStation.Type == StationType.Loading ? StringType.LoadingDescription : StringType.UnloadingDescription ),
						currentStation.CarloStationId,
						FileType.StationPhoto, false, functionsDialogEventArgs.PictureStream.ToArray() ).ContinueWith( task => functionsDialogInteraction.ScanFile( task.Result ) );
					break;
				case FunctionsDialogRequestCode.TakePicture:
					// A camera result is stored from Picture without a description argument, then
					// handed to ScanFile in the same way.
					FileStorage.AddNewFileAsync( currentStation.PresentationTour.CarloTourNr, currentStation.TaNr,
						currentStation.CarloStationId,
						FileType.StationPhoto, false, functionsDialogEventArgs.Picture ).ContinueWith( task => functionsDialogInteraction.ScanFile( task.Result ) );
					break;
			}
		}

		private void StationDetailInteractionRequestExternalNavigation( object sender, NavigationSelectionArgs eventInfo )
		{
			// Requests arriving before the navigation service connects, or after it disconnects,
			// are ignored.
			if( externalApps == null )
			{
				return;
			}

			var tourInfo = currentStation.PresentationTour.ExtraInfo;
			if( tourInfo != null )
			{
				externalApps.SetTruckParameters( eventInfo.Type, tourInfo.AxleWeight, tourInfo.Length, tourInfo.OverallWeight, tourInfo.Height, tourInfo.Width );
			}

			var stationInfo = currentStation.ExtraInfo;
			if( stationInfo != null )
			{
				// Dangerous-goods data is sent only when the tunnel code or the goods class has
				// visible text.
				if( !string.IsNullOrWhiteSpace( stationInfo.TunnelCode ) || !string.IsNullOrWhiteSpace( stationInfo.DangerGoodsClass ) )
				{
					externalApps.SetDangerGoods( eventInfo.Type, stationInfo.TunnelCode, stationInfo.DangerGoodsClass );
				}
			}

			// The destination label is the company and the contact name joined by a space. Missing
			// coordinates become 0 and are narrowed to float.
			externalApps.StartNavigation( eventInfo.Type, currentStation.ContactCompany + " " + currentStation.ContactName, currentStation.Country, currentStation.Zip, currentStation.City, currentStation.Street, null,
				(float) currentStation.Latitude.GetValueOrDefault(), (float) currentStation.Longitude.GetValueOrDefault(), currentStation.ExtraInfo?.Waypoints );
		}

		private void StationDetailInteractionOnFunctionsRequest( object sender, FunctionsDialogEventArgs eventArgs )
		{
			// The menu shows the list prepared by the last Update, not one computed now; any other
			// code runs that action directly.
			if( eventArgs.FunctionsDialogRequest == FunctionsDialogRequestCode.RequestFunctionsMenu )
			{
				var itemList = functionsItemList;
				functionsDialogInteraction.ShowFunctions( itemList, reportName );
			}
			else
			{
				FunctionsDialogFragmentOnItemRequest( sender, eventArgs );
			}
		}

		private List<FunctionsDialogRequestCode> PrepareItemsList()
		{
			var itemList = new List<FunctionsDialogRequestCode>();

			var config = ClientConfiguration;
			if( config == null || currentStation == null )
			{
				return itemList;
			}
			// Entries are added in a fixed order. Each entry depends on a client flag, and some
			// also depend on the station configuration or the device.
			var stationConfig = ClientConfiguration.GetStationConfiguration( currentStation.ConfigurationType );

			if( config.PictureFromGallery )
			{
				itemList.Add( FunctionsDialogRequestCode.OpenGallery );
			}

			// The camera entry needs both the configuration flag and a usable camera reported by
			// the dialog.
			if( config.TakePicture && functionsDialogInteraction.CheckCamera() )
			{
				itemList.Add( FunctionsDialogRequestCode.TakePicture );
			}

			if( stationConfig != null && stationConfig.SignatureSetManual )
			{
				itemList.Add( FunctionsDialogRequestCode.Signature );
			}

			if( config.ReturnOfWeightSetManual )
			{
				itemList.Add( FunctionsDialogRequestCode.SetWeight );
			}

			if( config.HtmlReportSetManual && Communication.IsHtmlReportAvailable( Station, out reportName ) )
			{
				itemList.Add( FunctionsDialogRequestCode.Report );
			}

			if( stationConfig != null && stationConfig.StationChecklistManual )
			{
				// The checklist entry appears only when the checklist number for the station's
				// type is above zero.
				if( stationConfig.LoadingChecklistNumber > 0 && Station.Type == StationType.Loading ||
					stationConfig.UnloadingChecklistNumber > 0 && Station.Type == StationType.Unloading )
				{
					itemList.Add( FunctionsDialogRequestCode.Checklist );
				}
			}

			if( config.FormSetManual )
			{
				// Swap numbers are offered only when at least one write-back field number is
				// configured.
				if( config.FormWriteBackCarLoField1 > 0 || config.FormWriteBackCarLoField2 > 0 )
				{
					itemList.Add( FunctionsDialogRequestCode.SwapNumber );
				}
			}

			if( config.AllowToSelectMessagesForProblems )
			{
				itemList.Add( FunctionsDialogRequestCode.ShowMessages );
			}

			if( config.StationCanBeReset )
			{
				itemList.Add( FunctionsDialogRequestCode.Reset );
			}

			if( config.LoadingUnitReportSetManual )
			{
				itemList.Add( FunctionsDialogRequestCode.LoadingUnitsReport );
			}

			return itemList;
		}

		private void StationDetailInteractionRequestStationActivation( object sender, StationEventArgs e )
		{
			// Update runs before the event is raised, so this presenter's state already refers to
			// the new station when handlers run.
			Update( e.Station );
			RequestStationActivation?.Invoke( sender, e );
		}

		private void StationDetailInteractionRequestPrevStationActivation( object sender, EventArgs e )
		{
			Update( previousStation );
			RequestStationActivation?.Invoke( sender, new StationEventArgs( previousStation ) );
		}

		private void StationDetailInteractionRequestNextStationActivation( object sender, EventArgs e )
		{
			if( nextStation != null )
			{
				// The event args are built before Update because Update overwrites nextStation
				// with the neighbour of the new station.
				var args = new StationEventArgs( nextStation );
				Update( nextStation );
				RequestStationActivation?.Invoke( sender, args );
			}
		}

		private void StationDetailInteractionDirectStationStatus( object sender, StationStatusEventArgs e )
		{
			// Checklist edits are saved before any status change is applied.
			stationDetailInteraction?.SavePositionChecklist();

			var station = currentStation;

			// Requests for the status the station already has are ignored.
			if( station != null && station.Status != e.StationStatus )
			{
				// With write-back fields configured, the change goes through the type-specific
				// form logic. A station that is neither loading nor unloading then gets no change
				// at all.
				if( ClientConfiguration.FormWriteBackCarLoField1 > 0 || ClientConfiguration.FormWriteBackCarLoField2 > 0 )
				{
					if( station.Type == StationType.Loading )
					{
						ShowSwapNumberLoading( e.StationStatus );
					}
					else if( station.Type == StationType.Unloading )
					{
						ShowSwapNumberUnloading( e.StationStatus );
					}
				}
				else
				{
					SetStationsStatus( new[] { station }, e.StationStatus, false );
				}
			}
		}

		/// <summary>
		/// NoStatus applies the status at once. Otherwise the form is shown only when the requested
		/// status matches FormLoadingAction. For example, with StatusDeparture configured, a
		/// Departure request opens the form and an Arrival request is applied directly. When the
		/// form opens, the status is applied later by SwapNumberInteractionOnReturnValue.
		/// </summary>
		private void ShowSwapNumberLoading( StationStatus status )
		{
			if( ClientConfiguration.FormLoadingAction == ActionTrigger.NoStatus )
			{
				SetStationsStatus( new[] { currentStation }, status, false );
				return;
			}

			configLoading.StationStatus = status;

			if( status == StationStatus.BeginLoadingUnloading && ClientConfiguration.FormLoadingAction == ActionTrigger.StatusBeginLoadingUnloading )
			{
				SwapNumberInteraction.Show( configLoading );
			}
			else if( status == StationStatus.EndLoadingUnloading && ClientConfiguration.FormLoadingAction == ActionTrigger.StatusEndLoadingUnloading )
			{
				SwapNumberInteraction.Show( configLoading );
			}
			else if( status == StationStatus.Departure && ClientConfiguration.FormLoadingAction == ActionTrigger.StatusDeparture )
			{
				SwapNumberInteraction.Show( configLoading );
			}
			else if( status == StationStatus.ProblemReported && ClientConfiguration.FormLoadingAction == ActionTrigger.StatusProblemReported )
			{
				SwapNumberInteraction.Show( configLoading );
			}
			else
			{
				SetStationsStatus( new[] { currentStation }, status, false );
			}
		}

		/// <summary>
		/// Same decision as ShowSwapNumberLoading, but based on FormUnLoadingAction and the
		/// unloading form settings.
		/// </summary>
		private void ShowSwapNumberUnloading( StationStatus status )
		{
			var config = ClientConfiguration;

			if( config.FormUnLoadingAction == ActionTrigger.NoStatus )
			{
				SetStationsStatus( new[] { currentStation }, status, false );
				return;
			}

			configUnloading.StationStatus = status;

			if( status == StationStatus.BeginLoadingUnloading && config.FormUnLoadingAction == ActionTrigger.StatusBeginLoadingUnloading )
			{
				SwapNumberInteraction.Show( configUnloading );
			}
			else if( status == StationStatus.EndLoadingUnloading && config.FormUnLoadingAction == ActionTrigger.StatusEndLoadingUnloading )
			{
				SwapNumberInteraction.Show( configUnloading );
			}
			else if( status == StationStatus.Departure && config.FormUnLoadingAction == ActionTrigger.StatusDeparture )
			{
				SwapNumberInteraction.Show( configUnloading );
			}
			else if( status == StationStatus.ProblemReported && config.FormUnLoadingAction == ActionTrigger.StatusProblemReported )
			{
				SwapNumberInteraction.Show( configUnloading );
			}
			else
			{
				SetStationsStatus( new[] { currentStation }, status, false );
			}
		}


		/// <summary>
		/// Builds both form settings from the same configuration fields. When the configuration is
		/// null, the objects from the previous Update are kept, and they are still null before the
		/// first one.
		/// </summary>
		private void PrepareSwapNumberConfig()
		{
			var config = ClientConfiguration;
			if( config != null )
			{
				configLoading = new SwapNumberConfig
				{
					NameOnDevice1 = config.FormNameOnDeviceField1,
					NameOnDevice2 = config.FormNameOnDeviceField2,
					SwapNumberVisible1 = config.FormWriteBackCarLoField1 > 0,
					SwapNumberVisible2 = config.FormWriteBackCarLoField2 > 0,
					FieldRequired1 = config.FormField1Required,
					FieldRequired2 = config.FormField2Required,
					FormMustBeCompleted = config.FormMustBeCompleted
				};

				configUnloading = new SwapNumberConfig
				{
					NameOnDevice1 = config.FormNameOnDeviceField1,
					NameOnDevice2 = config.FormNameOnDeviceField2,
					SwapNumberVisible1 = config.FormWriteBackCarLoField1 > 0,
					SwapNumberVisible2 = config.FormWriteBackCarLoField2 > 0,
					FieldRequired1 = config.FormField1Required,
					FieldRequired2 = config.FormField2Required,
					FormMustBeCompleted = config.FormMustBeCompleted
				};
			}
		}

		private void SwapNumberInteractionOnReturnValue( object sender, ValueEventArgs<SwapNumberResult> valueEventArgs )
		{
			// When the form must be completed and the user did not complete it, the status change
			// is dropped.
			if( !valueEventArgs.Value.Success && ClientConfiguration.FormMustBeCompleted )
			{
				return;
			}

			// Equal statuses mean the form was opened from the menu, so the checklist is skipped
			// when the status and swap numbers are written.
			bool ignoreChecklist = currentStation.Status == valueEventArgs.Value.StationStatus;
			SetStationsStatus( new[] { currentStation }, valueEventArgs.Value.StationStatus, ignoreChecklist, valueEventArgs.Value.SwapNumberValue1, valueEventArgs.Value.SwapNumberValue2 );
			Update( currentStation );
		}

		private void WeightReturnInteractionOnReturnValue( object sender, ValueEventArgs<decimal> valueEventArgs )
		{
			var weight = valueEventArgs.Value;
			// Only positive weights are sent. The invariant culture formats 1234.5 as "1234.5"
			// whatever the device locale.
			if( weight > 0 )
			{
				Communication.SetStationStatus( currentStation, StationStatus.Weight, weight.ToString( System.Globalization.CultureInfo.InvariantCulture ), string.Empty, string.Empty );
				Update( currentStation );
			}
		}

		private void ChecklistInteractionOnTakePictureRequest( object sender, ValueEventArgs<long> e )
		{
			// A pending file is created for the checklist item before the camera starts, and the
			// camera receives that file, the item number and the checklist photo request code.
			long itemNumber = e.Value;
			var file = CreateFile( itemNumber );

			stationDetailInteraction.StartCameraInteraction( file, itemNumber, ChecklistCameraRequestCode );
		}

		private IFile CreateFile( long itemNumber )
		{
			var tourNumber = Tour.CarloTourNr;
			var taNumber = Station.TaNr;
			var carloStationId = Station.CarloStationId;
			// The item is looked up by number in the current station's position checklist, and its
			// Designation is passed to AddPendingFile along with the tour, transport and station
			// numbers.
			var itemDesignation = GetPositionChecklist( Station ).Items.FirstOrDefault( i => i.Number == itemNumber );
			return FileStorage.AddPendingFile( itemDesignation.Designation, tourNumber, taNumber, carloStationId, itemNumber, null, FileType.Other );
		}

		/// <summary>
		/// Reuses the file already stored for the checklist item, or creates a pending one. Then it
		/// starts the signature interaction with the item number, the storage tags, the file Guid
		/// and the checklist signature request code. Unknown item numbers are logged and ignored.
		/// </summary>
		private void ChecklistInteractionOnSignatureRequest( object sender, ValueEventArgs<long> e )
		{
			long itemNumber = e.Value;

			var checklist = GetPositionChecklist( Station );
			var item = checklist.Items.FirstOrDefault( c => c.Number == itemNumber );

			IFile file;

			if( item != null )
			{
				var storage = Communication.GetChecklistStorage( itemNumber.ToString(), StorageType.ChecklistItem, checklist );
				file = storage.GetFile( storage.GetItemKey( item ) ) ?? CreateFile( itemNumber );
			}
			else
			{
				Log.ErrorFormat( "ChecklistInteractionOnSignatureRequest unknown number {0}", itemNumber );
				return;
			}

			// The keys below are written into a separate station bundle, so other interactions do
			// not receive them.
			object parameters = CreateStationBundle( currentStation );

			BundleProxy.PutLong( parameters, "Pelbevio.InTouch.Presentation.M4A.ChecklistitemNumber", itemNumber );
			BundleProxy.PutString( parameters, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag", itemNumber.ToString() );
			BundleProxy.PutInt( parameters, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag", (int) StorageType.ChecklistItem );
			BundleProxy.PutGuid( parameters, "Pelbevio.InTouch.Presentation.M4A.FileId", file.Guid );

			StartInteraction( typeof( ISignatureInteraction ), parameters, ChecklistSignatureRequestCode );
		}
	}
}
