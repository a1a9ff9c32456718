/*
 * Presents one tour stop on the detail page and runs the stop's status workflow. UpdateAsync takes
 * either a station or a station id and resolves it against the tour data. UpdateView then copies
 * the stop's address, contact, coordinates, status texts and icon into bindable properties, and
 * three child collections (associated stops, positions and attachments) are rebuilt from the same
 * station. Status changes go through SetStatusAsync, which runs the configured gates (SSCC
 * scanning, position checklists, station checklist, signature, loading unit return) before it
 * updates the driving status and writes the new station status. Nearly every rule is read from the
 * client configuration reached through Station.Tour.Vehicle, so a station must be set before
 * UpdateView or the commands run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
	/// <summary>
	/// A view model for the stop detail page.
	/// </summary>
	/// <seealso cref="Pelbevio.InTouch.XForms.ViewModels.ViewModels.ConnectionAwareViewModel" />
	/// <seealso cref="Pelbevio.InTouch.XForms.Contracts.Interfaces.IStopDetailsViewModel" />
	public class StopDetailsViewModel : ConnectionAwareViewModel, IStopDetailsViewModel, IAttachmentAwareViewModel
	{
		/// <summary>
		/// Backing field for Station. UpdateView and the loaders derive every other field from it,
		/// so it must be set before they run.
		/// </summary>
		private IStation station;
		private string address;
		private string associatedStopsHeader;
		private long carloTourNr;
		private string city;
		private string contactName;
		private string contactTelephone;
		private string country;
		/// <summary>
		/// Lines of the station detail group only, filled by UpdateView; an empty list rather than
		/// null when the station has none.
		/// </summary>
		private IList<string> details;
		private bool isFinished;
		private decimal? latitude;
		private DateTime localPlannedFrom;
		private decimal? longitude;
		private INavigationTarget navigationTargetAddress;
		/// <summary>
		/// Raw value from StationStatusHelper.CanChangeStatus; the StopCanChangeStatus getter
		/// narrows it further.
		/// </summary>
		private bool stopCanChangeStatus;
		private bool hasStrictStatusOrder;
		private ImageSource stopChangeStatusImage;
		private string stopChangeStatusText;
		private string stopStatusText;
		private string street;
		private long[] transportOrders;
		private StationType type;
		private string zip;
		private bool hasAttachments;
		private bool hasAssociatedStations;
		/// <summary>
		/// Mirrors a stored app preference combined with the station type and configuration; it
		/// also decides how positions are ordered.
		/// </summary>
		private bool optionalSsccViewActive;
		private bool isRefreshing;
		/// <summary>
		/// Extra tour stop lines from the station; when any exist, the classic contact block is
		/// hidden.
		/// </summary>
		private string[] tourStopLines;
		private bool isClassicContactVisible;

		public StopDetailsViewModel(IViewModelContext viewModelContext)
			: base(viewModelContext)
		{
			// The collections are created before the handlers below attach to them. Dispose later
			// detaches those handlers and empties the collections.
			AssociatedStations = new SmartObservableCollection<IStationAddressViewModel>();
			Attachments = new SmartObservableCollection<IAttachmentViewModel>();
			PositionsViewModels = new SmartObservableCollection<IPositionViewModel>();

			// This command gets no CanExecute predicate, so the gating for the main status button
			// happens inside SetStatusAsync and the configuration lookups it makes.
			StopChangeStatusCommand = new CustomCommand(ExecuteStopChangeStatusCommandAsync);
			// Free selection of a status uses CanChangeState, which is false whenever the strict
			// status order applies.
			StopSelectStatusCommand = new CustomCommand(ExecuteStopSelectStatusCommandAsync, CanChangeState);
			ShowOptionalSsccCommand = new CustomCommand(ShowOptionalSSCCPage, CanShowShowOptionalSsccCommand);
			HideOptionalSsccCommand = new CustomCommand(HideOptionalSSCCPage, CanHideOptionalSsccCommand);
			StopResetCommand = new CustomCommand(ExecuteStopResetCommandAsync, CanStopReset);
			StopProblemCommand = new CustomCommand(ExecuteStopProblemCommandAsync, CanStopProblem);
			AttachDocumentCommand = new CustomCommand(ExecuteAttachDocumentCommandAsync, CanAttachDocument);
			ScanDocumentCommand = new CustomCommand(ExecuteScanDocumentCommandAsync, CanScanDocument);
			OpenExternalNavigationCommand = new CustomCommand<INavigationTarget>(ExecuteOpenExternalNavigationCommandAsync, CanOpenNavigation);
			CallContactCommand = new CustomCommand(ExecuteCallContactCommandAsync, CanCall);
			// Needs both an unfinished stop and the barcode collector in the AddSsccPage state.
			// The scanning state changes outside this view model, so OnScanningStateChanged
			// re-queries this command on its own.
			AddOversDoneCommand = new CustomCommand(ExecuteAddSsccDoneCommand, () => CanAddOversDone() && CheckScanning());
			SetManuallyLoadingUnitReturn = new CustomCommand(ExecuteSetManuallyLoadingUnitReturnAsync, CanManually);
			TakePictureCommand = new CustomCommand(ExecuteTakePictureCommandAsync, CanTakePicture);
			PickPictureCommand = new CustomCommand(ExecutePickPictureCommandAsync, CanPickPicture);
			OpenChecklistCommand = new CustomCommand(ExecuteOpenChecklistCommandAsync, CanOpenChecklist);
			OpenSignatureCommand = new CustomCommand(ExecuteOpenSignatureCommandAsync, CanOpenSignature);
			AddPositionCommand = new CustomCommand(ExecuteAddPostionCommandAsync, CanPostionItems);
			// RefreshCommand has no predicate and is left out of the list below, so its CanExecute
			// is never re-queried.
			RefreshCommand = new CustomCommand(ExecuteRefreshCommandAsync);

			// Whether each command can run follows the stop shown and its state.
			var commands = new[] { StopChangeStatusCommand, StopSelectStatusCommand, ShowOptionalSsccCommand, HideOptionalSsccCommand, StopResetCommand, StopProblemCommand, AttachDocumentCommand, ScanDocumentCommand, OpenExternalNavigationCommand, CallContactCommand, AddOversDoneCommand, SetManuallyLoadingUnitReturn, TakePictureCommand, PickPictureCommand, OpenChecklistCommand, OpenSignatureCommand, AddPositionCommand };
			// Each of these five names maps to the same list of ChangeCanExecute delegates for all
			// seventeen commands above. A change to any one of the five properties re-queries
			// every command.
			foreach (var property in new[] { nameof(Station), nameof(StopCanChangeStatus), nameof(HasStrictStatusOrder), nameof(OptionalSsccViewActive), nameof(IsFinished) })
			{
				PropertyChangedFunctions.Add(property, commands.Select(command => (Action)command.ChangeCanExecute).ToList());
			}

			// Keeps HasAssociatedStations in step with later changes to the collection; Dispose
			// removes this handler.
			AssociatedStations.CollectionChanged += OnAssociatedStationsCollectionChanged;
			this.SubscribeAttachmentsEvents();
			// Both this subscription and the message bus subscription below are reversed in
			// Dispose.
			this.ViewModelContext.ScanningStateChanged += OnScanningStateChanged;
			// A "RefreshAttachments" message only re-renders the existing attachment items through
			// Attachments.Refresh; it does not reload files from the tour data.
			this.ViewModelContext.MessageBus.Subscribe(this.ViewModelContext.MessageBus, "RefreshAttachments", OnRefreshAttachments);
		}

		public ICustomCommand StopChangeStatusCommand { get; }

		public ICustomCommand StopSelectStatusCommand { get; }

		public ICustomCommand ShowOptionalSsccCommand { get; }

		public ICustomCommand HideOptionalSsccCommand { get; }

		public ICustomCommand StopResetCommand { get; }

		public ICustomCommand StopProblemCommand { get; }

		public ICustomCommand AttachDocumentCommand { get; }

		public ICustomCommand ScanDocumentCommand { get; }

		public ICustomCommand<INavigationTarget> OpenExternalNavigationCommand { get; }

		public ICustomCommand CallContactCommand { get; }

		public ICustomCommand AddOversDoneCommand { get; }

		public ICustomCommand SetManuallyLoadingUnitReturn { get; }

		public ICustomCommand TakePictureCommand { get; }

		public ICustomCommand PickPictureCommand { get; }

		public ICustomCommand OpenChecklistCommand { get; }

		public ICustomCommand OpenSignatureCommand { get; }

		public ICustomCommand AddPositionCommand { get; }

		public ICustomCommand RefreshCommand { get; }

		public string Address
		{
			get => this.address;
			private set => this.SetValue(ref this.address, value);
		}

		public string AssociatedStopsHeader
		{
			get => this.associatedStopsHeader;
			private set => this.SetValue(ref this.associatedStopsHeader, value);
		}

		public long CarloTourNr
		{
			get => this.carloTourNr;
			private set => this.SetValue(ref this.carloTourNr, value);
		}

		public string City
		{
			get => this.city;
			private set => this.SetValue(ref this.city, value);
		}

		public string ContactName
		{
			get => this.contactName;
			private set => this.SetValue(ref this.contactName, value);
		}

		public string ContactTelephone
		{
			get => this.contactTelephone;
			private set => this.SetValue(ref this.contactTelephone, value);
		}

		public string Country
		{
			get => this.country;
			private set => this.SetValue(ref this.country, value);
		}

		/// <summary>
		/// Replaced as a whole list by UpdateView rather than changed item by item.
		/// </summary>
		public IList<string> Details
		{
			get => this.details;
			private set => this.SetValue(ref this.details, value);
		}

		public bool IsFinished
		{
			get => this.isFinished;
			private set => this.SetValue(ref this.isFinished, value);
		}

		public decimal? Latitude
		{
			get => this.latitude;
			private set => this.SetValue(ref this.latitude, value);
		}

		public DateTime LocalPlannedFrom
		{
			get => this.localPlannedFrom;
			private set => this.SetValue(ref this.localPlannedFrom, value);
		}

		public decimal? Longitude
		{
			get => this.longitude;
			private set => this.SetValue(ref this.longitude, value);
		}

		public INavigationTarget NavigationTargetAddress
		{
			get => this.navigationTargetAddress;
			private set => this.SetValue(ref this.navigationTargetAddress, value);
		}

		public bool StopCanChangeStatus
		{
			// The stored flag is combined with IsEnabled and with the station not blocking new
			// statuses. Example: stored true, IsEnabled true, PreventNewStatus true gives false.
			// PreventNewStatus null counts as not blocking.
			get => this.stopCanChangeStatus && this.IsEnabled && this.Station?.PreventNewStatus != true;
			private set => this.SetValue(ref this.stopCanChangeStatus, value);
		}

		public bool HasStrictStatusOrder
		{
			// Strict order only applies while the view model is enabled; when it is disabled this
			// reads false, whatever the configuration says.
			get => this.hasStrictStatusOrder && this.IsEnabled;
			private set => this.SetValue(ref this.hasStrictStatusOrder, value);
		}

		public bool OptionalSsccViewActive
		{
			get => this.optionalSsccViewActive;
			private set => this.SetValue(ref this.optionalSsccViewActive, value);
		}

		public ImageSource StopChangeStatusImage
		{
			get => this.stopChangeStatusImage;
			private set => this.SetValue(ref this.stopChangeStatusImage, value);
		}

		public string StopChangeStatusText
		{
			get => this.stopChangeStatusText;
			private set => this.SetValue(ref this.stopChangeStatusText, value);
		}

		public string StopStatusText
		{
			get => this.stopStatusText;
			private set => this.SetValue(ref this.stopStatusText, value);
		}

		public string Street
		{
			get => this.street;
			private set => this.SetValue(ref this.street, value);
		}

		public long[] TransportOrders
		{
			get => this.transportOrders;
			private set => this.SetValue(ref this.transportOrders, value);
		}

		public StationType Type
		{
			get => this.type;
			private set => this.SetValue(ref this.type, value);
		}

		public string Zip
		{
			get => this.zip;
			private set => this.SetValue(ref this.zip, value);
		}

		public SmartObservableCollection<IStationAddressViewModel> AssociatedStations { get; }

		public SmartObservableCollection<IAttachmentViewModel> Attachments { get; }

		public SmartObservableCollection<IPositionViewModel> PositionsViewModels { get; }

		public bool HasAttachments
		{
			get => this.hasAttachments;
			private set => this.SetValue(ref this.hasAttachments, value);
		}

		public bool HasAssociatedStations
		{
			get => this.hasAssociatedStations;
			private set => this.SetValue(ref this.hasAssociatedStations, value);
		}

		public IStation Station
		{
			get => this.station;
			private set => this.SetValue(ref this.station, value);
		}

		public bool IsRefreshing
		{
			get => this.isRefreshing;
			// The only public setter among these properties; ExecuteRefreshCommandAsync and the
			// bound view both write it.
			set => this.SetValue(ref this.isRefreshing, value);
		}

		public string[] TourStopLines
		{
			get => this.tourStopLines;
			private set => this.SetValue(ref this.tourStopLines, value);
		}

		public bool IsClassicContactVisible
		{
			get => this.isClassicContactVisible;
			private set => this.SetValue(ref this.isClassicContactVisible, value);
		}

		/// <summary>
		/// Falls back to Incomplete when no station is set, so the status maps and next status
		/// lookups still get a value.
		/// </summary>
		internal StationStatus StopStatus => Station?.Status ?? StationStatus.Incomplete;

		/// <summary>
		/// A null station or a null ProblemReported flag both read as false.
		/// </summary>
		internal bool ProblemReported => Station?.ProblemReported == true;

		/// <summary>
		/// Looked up by the station's ConfigurationType, with 0 when the station or its type is
		/// missing. It is null when no client configuration can be reached.
		/// </summary>
		private IStationConfiguration StationConfiguration => ClientConfiguration?.GetStationConfiguration((this.Station?.ConfigurationType).GetValueOrDefault(0L));

		/// <summary>
		/// Null as soon as any link in the station, tour, vehicle chain is null; most Can*
		/// predicates then return false.
		/// </summary>
		private IInTouchConfiguration ClientConfiguration => Station?.Tour?.Vehicle?.Configuration;

		/// <summary>
		/// Rebuilt by every UpdateView call and null before the first one.
		/// ExecuteStopSelectStatusCommandAsync reads StatusToActionText, so it needs a completed
		/// update.
		/// </summary>
		private Dictionary<StationStatus, string> StatusToText { get; set; }

		private Dictionary<StationStatus, string> StatusToActionText { get; set; }

		/// <summary>
		/// Requires both the manual-checklist flag of the station configuration and a positive
		/// checklist number for the current Type.
		/// </summary>
		private bool HasChecklistForCurrentType => (this.StationConfiguration?.StationChecklistManual ?? false) && this.GetCurrentChecklistNumber() > 0;

		/// <inheritdoc />
		public override async Task UpdateAsync(object data)
		{
			// The base update runs first so that state owned by the base class is current before
			// the station is resolved.
			await base.UpdateAsync(data);

			// The data is either the station itself or, failing that, its integer Id. A null
			// leaves the current Station unchanged and only re-renders it.
			if (data is IStation station)
			{
				Station = station;
			}
			else if (data != null)
			{
				// Searches every tour's stations for the first matching Id. When none matches, or
				// the tour data is null, Station becomes null.
				Station = this.ViewModelContext.TourDataRepository
					.AccessTourData()
					?.SelectMany(t => t.Stations)
					.FirstOrDefault(t => t.Id == (int)data);
			}

			// The order matters. UpdateView sets Type and OptionalSsccViewActive, and the position
			// ordering in LoadPositionsAsync reads OptionalSsccViewActive.
			UpdateView();
			await UpdateAssociatedStationsAsync();
			await LoadPositionsAsync();
			await LoadAttachmentsAsync();
		}

		/// <inheritdoc />
		public override void OnShow()
		{
			// Showing an already visible page is a no-op, so the title is not recomputed twice.
			if (IsVisible)
			{
				return;
			}

			// Uses the same title rule as OnScanningStateChanged: the add-SSCC title while the
			// barcode collector is in the AddSsccPage state, otherwise the detail label.
			Title = this.ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.AddSsccPage)
				? Strings.StationDetail_AddSscc_Title
				: Strings.StationDetails_Label;

			base.OnShow();
		}

		/// <inheritdoc />
		public override void OnHide()
		{
			// Hiding an invisible page is a no-op.
			if (!IsVisible)
			{
				return;
			}

			base.OnHide();
		}

		/// <summary>
		/// Routes a status requested from outside the page. Incomplete goes through the reset
		/// command and its confirmation. Under strict order the requested status is ignored and the
		/// configured next status is applied instead. Otherwise the status is set only when the
		/// user right for it is None; any other right is logged and refused.
		/// </summary>
		public async Task TrySetStatusAsync(StationStatus status)
		{
			if (status == StationStatus.Incomplete)
			{
				this.StopResetCommand.Execute(null);
				return;
			}

			if (HasStrictStatusOrder)
			{
				this.StopChangeStatusCommand.Execute(null);
				return;
			}

			// ClientConfiguration is dereferenced directly here, so a station with its
			// configuration chain must be set.
			if (this.ClientConfiguration.GetUserRight(status, Type) == UserRights.None)
			{
				await SetStatusAsync(status);
				return;
			}

			Log.Error($"Invalid status change to {status} attempted, but denied.");
		}

		/// <summary>
		/// Disposes the attachment view models that a Remove, Replace or Reset takes out of the
		/// collection. An event without OldItems disposes nothing.
		/// </summary>
		public void OnAttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var oldAttachments = e.OldItems?.Cast<IAttachmentViewModel>() ?? Enumerable.Empty<IAttachmentViewModel>();

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					foreach (var attachment in oldAttachments)
					{
						attachment.Dispose();
					}

					break;
			}

			// Recomputed on every collection change, so the flag also follows additions made by
			// AttachFileAsync.
			HasAttachments = Attachments?.Any() == true;

			this.RefreshAttachmentsEvents(sender, e);
		}

		public void OnAttachmentChanged(object sender, ValueEventArgs<IFile> args)
		{
		}

		/// <summary>
		/// Turns a captured or picked media file into a station attachment and adds it to the list.
		/// A null file does nothing. The media file is disposed when the method leaves, whether or
		/// not an attachment was added.
		/// </summary>
		public async Task AttachFileAsync(ICrossMediaFile mediaFile)
		{
			if (mediaFile == null)
			{
				return;
			}

			using (mediaFile)
			{
				// If the factory returns an attachment of another type, the cast yields null and
				// nothing is added.
				var attachment = await this.ViewModelContext.AttachmentsFactory.CreateStationAttachmentAsync(Station, FileType.Picture, mediaFile, true) as IStopDetailsAttachmentViewModel;

				if (attachment != null)
				{
					// Collection changes are marshalled to the main thread because the bound
					// collection drives the UI. A refresh that ran while the view model was made may
					// already show the file; it is not shown twice.
					await DeviceEx.InvokeOnMainThreadAsync(() =>
					{
						// Duplicates are detected by the file Guid; the newly made duplicate is
						// disposed so that it is not leaked.
						if (Attachments?.Any(a => a.File?.Guid == attachment.File.Guid) == true)
						{
							attachment.DisposeSafely();
						}
						else
						{
							Attachments?.Add(attachment);
						}
					});
				}
			}
		}

		/// <summary>
		/// Runs the status gates in a fixed order and writes the status only if all of them pass. A
		/// false check skips every later gate. The whole run sits inside BatchBegin and
		/// BatchCommit, so the commit also happens on the early return and on exceptions.
		/// </summary>
		internal async Task SetStatusAsync(StationStatus nextStatus)
		{
			try
			{
				BatchBegin();

				// Stays true unless a gate fails. Once it is false, later gates are skipped and no
				// status is written.
				var check = true;
				IChecklistStorage stationChecklistStorage = null;
				// Captured once so that every gate and the final write refer to the same station,
				// even if Station is replaced while a dialog is awaited.
				var currentStation = Station;
				// Computed once and passed on to the repository, so the SSCC and position
				// checklist gates and the write agree on whether this is the last manual status.
				var isNextStatusLastManual = this.ViewModelContext.StationStatusHelper.IsLastManualStatus(currentStation, nextStatus);

				// The SSCC check runs only on the last manual status and only when scanning is
				// allowed for the station; the user may cancel it there.
				if (isNextStatusLastManual && this.ViewModelContext.StationStatusHelper.ScanningAllowed(currentStation))
				{
					check = await CheckSsccAsync();
				}

				if (check && isNextStatusLastManual)
				{
					// Any position whose checklist is invalid blocks the status. With no positions
					// this passes.
					check = CheckPositionCheckLists();
				}

				// A checklist triggered by this status must be confirmed. A missing storage or an
				// unconfirmed one returns at once without writing the status, which is unlike the
				// other gates that only clear check.
				if (check && CheckTriggerConditionForChecklist(nextStatus))
				{
					var checklistNumber = GetCurrentChecklistNumber();
					if (checklistNumber > 0)
					{
						stationChecklistStorage = await OpenStationChecklist(checklistNumber);

						if (stationChecklistStorage is not { Confirmed: true })
						{
							return;
						}
					}
				}

				if (check && CheckTriggerConditionForSignature(nextStatus))
				{
					var signatureView = await OpenStationSignatureAsync();
					// A null result from the signature page counts as passing; only an explicit
					// false blocks.
					check = signatureView ?? true;
				}

				if (check && CheckTriggerConditionForLoadingUnitReturn(nextStatus))
				{
					// The loading unit return opens only when the station has loading units. A
					// null result passes, just as with the signature.
					if (currentStation.LoadingUnits?.Any() == true)
					{
						var loadingUnitReturn = await OpenLoadingUnitReturn();
						check = loadingUnitReturn ?? true;
					}
				}

				if (check)
				{
					// The driving status is updated before the station status is written.
					await UpdateDrivingStatusBasedOnConfigurationAsync(nextStatus);

					// Passes an empty text, the last-manual flag and whether a station checklist
					// was confirmed. The flag is false when no checklist ran.
					await this.ViewModelContext.TourDataRepository.SetStationStatusAsync(currentStation, nextStatus, string.Empty, isNextStatusLastManual, stationChecklistStorage?.Confirmed == true);
				}
			}
			catch (Exception ex)
			{
				// Logs the exception and rethrows it, so callers still see the failure after the
				// batch is committed.
				Log.Error($"{ex}");

				throw;
			}
			finally
			{
				BatchCommit();
			}
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Repeated disposal returns early.
			if (IsDisposed)
			{
				return;
			}

			if (disposing)
			{
				// Reverses the subscriptions made in the constructor, so the context and the
				// message bus no longer reach this instance.
				this.ViewModelContext.ScanningStateChanged -= OnScanningStateChanged;
				this.ViewModelContext.MessageBus.Unsubscribe(this.ViewModelContext.MessageBus, "RefreshAttachments");

				if (this.AssociatedStations != null)
				{
					AssociatedStations.CollectionChanged -= OnAssociatedStationsCollectionChanged;
				}

				if (Attachments != null)
				{
					this.UnSubscribeAttachmentsEvents();
				}

				// The collections are disposed first and cleared afterwards.
				Attachments?.DisposeSafely();
				PositionsViewModels?.DisposeSafely();
				AssociatedStations?.DisposeSafely();
				Attachments?.Clear();
				PositionsViewModels?.Clear();
				AssociatedStations?.Clear();
			}

			base.Dispose(disposing);
		}

		/// <inheritdoc />
		protected override async Task RefreshViewModelAsync()
		{
			var station = Station;

			if (station == null)
				return;

			// it seems when loading a new tour the station references are not up to date anymore
			int tourId = station.TourId;
			int stationStationId = station.Id;
			// Re-resolves the station by tour id and station id, and keeps it only if
			// StationStatusHelper still reports it as visible. When no match is found, UpdateAsync
			// receives null and re-renders the station it already holds.
			await UpdateAsync(this.ViewModelContext.TourDataRepository.AccessTourData()?.FirstOrDefault(t => t.Id == tourId)?.Stations.FirstOrDefault(s => s.Id == stationStationId && this.ViewModelContext.StationStatusHelper.IsVisible(s)));
		}

		private void OnRefreshAttachments()
		{
			Attachments?.Refresh();
		}

		private void OnAssociatedStationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			HasAssociatedStations = this.AssociatedStations?.Any() == true;
		}

		/// <summary>
		/// The AddOversDone predicate depends on the scanning state, which is not among the
		/// properties that re-query commands, so it is re-queried here. The main-thread call is not
		/// awaited.
		/// </summary>
		private void OnScanningStateChanged(object sender, ValueEventArgs<ScanningStates> args)
		{
			Title = this.ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.AddSsccPage)
				? Strings.StationDetail_AddSscc_Title
				: Strings.StationDetails_Label;

			DeviceEx.InvokeOnMainThreadAsync(() => this.AddOversDoneCommand.ChangeCanExecute());
		}

		/// <summary>
		/// Copies the station into the bindable properties. Station and ClientConfiguration are
		/// dereferenced without null checks, so both must be available.
		/// </summary>
		private void UpdateView()
		{
			// Next status for the current status and type, as configured. It chooses both the
			// button icon and the button text below.
			var nextStatus = ClientConfiguration.GetNextStatus(StopStatus, Station.Type);

			// All three conditions must hold: an unloading stop, the configuration flag, and the
			// stored preference, which defaults to false. ExecuteShowOptionalSsccCommandAsync
			// writes the same preference key.
			OptionalSsccViewActive = Station.Type == StationType.Unloading &&
			                         (ClientConfiguration?.OptionalSsccViewUnloading ?? false) &&
			                         AppPreferences.Get("19FDB406-931B8125-94EE-4EB4-A392-9867538040DB", false);

			// Example: Country "AT", Zip "1010", City "Wien", Street "Ring 1" gives "AT, 1010
			// Wien, Ring 1". Null parts become empty, but the separators remain.
			Address = Station.Country + ", " + Station.Zip + " " + Station.City + ", " + Station.Street;
			CarloTourNr = Station.Tour.CarloTourNr;
			City = Station.City;
			ContactName = Station.ContactName;
			ContactTelephone = Station.ContactTelephone;
			Country = Station.Country;

			// Only lines of the StationDetail group are kept, null values become empty strings,
			// and a missing detail gives an empty list.
			Details = Station.Detail?.Lines?
				.Where(line => line != null && line.LineGroup == LineGroup.StationDetail)
				.Select(d => d.Value ?? string.Empty)
				.ToList() ?? new List<string>();

			IsFinished = this.ViewModelContext.StationStatusHelper.IsFinished(Station);

			Latitude = Station.Latitude;
			// A missing planned time becomes default(DateTime).
			LocalPlannedFrom = Station.LocalPlannedFrom.GetValueOrDefault();
			Longitude = Station.Longitude;
			// Stores the raw permission; the StopCanChangeStatus getter adds its own conditions.
			StopCanChangeStatus = this.ViewModelContext.StationStatusHelper.CanChangeStatus(Station);
			HasStrictStatusOrder = ClientConfiguration.GetStrictStatusOrderIntendedValue();

			// The icon follows the next status. For Departed it depends on whether the stop has
			// already departed: a finished stop shows the check icon, otherwise the departed icon.
			// Statuses without a case show no image.
			switch (nextStatus)
			{
				case StationStatus.Arrived:
					StopChangeStatusImage = ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-right-regular.svg");
					break;
				case StationStatus.Working:
					if (Type == StationType.Loading)
					{
						StopChangeStatusImage = ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-loading.svg");
					}
					else
					{
						StopChangeStatusImage = ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-unloading.svg");
					}

					break;
				case StationStatus.WorkFinished:
					StopChangeStatusImage = ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-exclamation-mark.svg");
					break;
				case StationStatus.Departed:
					StopChangeStatusImage = StopStatus == StationStatus.Departed
						? ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-check-regular.svg")
						: ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-departed.svg");

					break;
				default:
					StopChangeStatusImage = null;
					break;
			}

			Street = Station.Street;
			TransportOrders = Station.TransportOrders;
			Type = Station.Type;
			Zip = Station.Zip;

			// Rebuilt on each update because the Working and WorkFinished texts depend on whether
			// the stop is loading or unloading.
			StatusToText = new Dictionary<StationStatus, string>
			{
				{ StationStatus.Arrived, Strings.StationStatusView_Arrived },
				{ StationStatus.Working, Type == StationType.Loading ? Strings.StationStatusView_LoadWorkStarted : Strings.StationStatusView_UnloadWorkStarted },
				{ StationStatus.WorkFinished, Type == StationType.Loading ? Strings.StationStatusView_LoadWorkEnded : Strings.StationStatusView_UnloadWorkEnded },
				{ StationStatus.Departed, Strings.StationStatusView_Departed }
			};

			StatusToActionText = new Dictionary<StationStatus, string>
			{
				{ StationStatus.Arrived, Strings.StationStatusView_ActionMarkAsArrived },
				{ StationStatus.Working, Type == StationType.Loading ? Strings.StationStatusView_ActionStartLoading : Strings.StationStatusView_ActionStartUnloading },
				{ StationStatus.WorkFinished, Type == StationType.Loading ? Strings.StationStatusView_ActionEndLoading : Strings.StationStatusView_ActionEndUnloading },
				{ StationStatus.Departed, Strings.StationStatusView_ActionMarkAsDeparted }
			};

			// When both the next and the current status are Departed, nothing is left to do and
			// the button reads Completed. A next status missing from the map gives an empty text.
			if (nextStatus == StationStatus.Departed && StopStatus == StationStatus.Departed)
			{
				StopChangeStatusText = Strings.StationStatusView_Completed;
			}
			else
			{
				StatusToActionText.TryGetValue(nextStatus, out var text);
				StopChangeStatusText = text ?? string.Empty;
			}

			// Example: current status Arrived gives " (" + the Arrived text + ")". Incomplete has
			// no entry, so the text is empty.
			StatusToText.TryGetValue(StopStatus, out var stationStatus);
			StopStatusText = !string.IsNullOrEmpty(stationStatus) ? " (" + stationStatus + ")" : string.Empty;
			NavigationTargetAddress = NavigationTarget.FromStation(Station);

			TourStopLines = station.ExtraInfo?.TourStopLines;
			// The classic contact block shows only when there are no tour stop lines and a contact
			// name is present.
			IsClassicContactVisible = (TourStopLines == null || TourStopLines.Length == 0) && !string.IsNullOrEmpty(ContactName);
		}

		/// <summary>
		/// Syncs the associated stops with the station and builds the header. A loading stop lists
		/// unloading stops and the reverse. Counts of 0 or 1 use the singular header; for example,
		/// 3 stops use the plural format with 3 filled in.
		/// </summary>
		private async Task UpdateAssociatedStationsAsync()
		{
			if (this.AssociatedStations == null)
			{
				return;
			}

			// The factory reuses the existing view models where it can, and the collection update
			// then applies the result.
			var modelViewModels = await this.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(this.AssociatedStations, Station.AssociatedStations);

			await this.AssociatedStations.UpdateAsync(modelViewModels);

			var count = this.AssociatedStations.Count;
			if (count <= 1)
			{
				AssociatedStopsHeader = Station.Type == StationType.Loading
					? Strings.StationDetail_AssociatedUnloadingStation
					: Strings.StationDetail_AssociatedLoadingStation;
			}
			else
			{
				var stringFormat = Station.Type == StationType.Loading
					? Strings.StationDetail_AssociatedUnloadingStations
					: Strings.StationDetail_AssociatedLoadingStations;

				AssociatedStopsHeader = string.Format(stringFormat, count);
			}

			// Also set directly, because the collection handler only fires when the update changes
			// the collection.
			HasAssociatedStations = count > 0;
		}

		/// <summary>
		/// True for an empty position list; otherwise it stops at the first position whose
		/// checklist is invalid.
		/// </summary>
		private bool CheckPositionCheckLists()
		{
			var isValid = true;

			foreach (var view in PositionsViewModels ?? Enumerable.Empty<IPositionViewModel>())
			{
				isValid &= view.IsChecklistValid;
				if (!isValid)
				{
					break;
				}
			}

			return isValid;
		}

		/// <summary>
		/// Returns false without a station, and true when the SSCC configuration is inactive for
		/// the type or every code has a status. Otherwise the user chooses Ignore or Cancel, and
		/// Cancel blocks the status change.
		/// </summary>
		private async Task<bool> CheckSsccAsync()
		{
			bool result = true;
			var currentStation = Station;

			if (currentStation == null)
			{
				return false;
			}

			if (ClientConfiguration?.IsSsccConfigurationActive(currentStation.Type) == true)
			{
				var ssccs = currentStation.Positions
					.SelectMany(p => p.SsccCodes)
					.Where(s => !s.Status.HasValue);

				if (ssccs.Any())
				{
					result = await this.ViewModelContext.NavigationService.DisplayMessageAlertAsync(Strings.Dialog_ScanningIncomplete_Caption, Strings.Dialog_ScanningIncomplete_Text, Strings.Dialog_Ignore, Strings.Dialog_Cancel);

					if (result)
					{
						// After Ignore, the loading or unloading SSCC configuration list is chosen
						// by station type, and only its Checklist scan type entry is used.
						var ssccConfigurations = currentStation.Type == StationType.Loading
							? this.ViewModelContext.ConfigurationProvider.Configuration.SsccLoadingConfiguration
							: this.ViewModelContext.ConfigurationProvider.Configuration.SsccUnloadingConfiguration;

						var ssccConfiguration = ssccConfigurations?
							.FirstOrDefault(s => s.ScanType == SsccConfigurationType.Checklist);

						if (ssccConfiguration != null)
						{
							// Each code still without a status is either set directly or, when it
							// has a checklist number, set only after its checklist is confirmed
							// and valid. An unconfirmed checklist leaves that code unset but does
							// not change the result.
							foreach (var ssccCode in Station.Positions
								.SelectMany(p => p.SsccCodes)
								.Where(s => !s.Status.HasValue))
							{
								if (ssccCode.GetChecklistNumber(ssccConfiguration.SsccStatusNumber) > 0)
								{
									var checklistStorage = await this.ViewModelContext.NavigationService.ShowChecklistAsync(ssccCode, ssccConfiguration.SsccStatusNumber);

									if (checklistStorage?.Confirmed == true && checklistStorage.Valid)
									{
										await this.ViewModelContext.TourDataRepository.SetScanningCodeAsync(ssccCode, ssccConfiguration, ssccCode.Master);
									}
								}
								else
								{
									await this.ViewModelContext.TourDataRepository.SetScanningCodeAsync(ssccCode, ssccConfiguration, ssccCode.Master);
								}
							}
						}
					}
				}
			}

			// Stays true after Ignore even if some checklists were not confirmed.
			return result;
		}

		private async Task LoadPositionsAsync()
		{
			if (this.PositionsViewModels == null)
			{
				return;
			}

			// In the optional SSCC view, positions are sorted by their smallest SSCC code; a
			// position without codes gets a null key, which sorts first. Otherwise they are sorted
			// by transport order number, then by identifier.
			var orderItems = OptionalSsccViewActive
				? Station.Positions.OrderBy(p => p.SsccCodes?.Min(s => s?.Code))
				: Station.Positions
					.OrderBy(p => p.TransportOrderNumber)
					.ThenBy(p => p.GetIdendifier());

			// Clear the collection first on iOs to be sure that the expander reload their child items in the right order
			if (Device.RuntimePlatform == Device.iOS)
			{
				PositionsViewModels.Clear();
			}

			var positionViewModels = await this.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(this.PositionsViewModels, orderItems);

			// PositionsViewModels is announced as changed only when the update reports a change.
			if (await this.PositionsViewModels.UpdateAsync(positionViewModels))
			{
				OnPropertyChanged(nameof(PositionsViewModels));
			}
		}

		/// <summary>
		/// Collects three groups of displayable, unrevised files from the company's files: station
		/// pictures, position pictures and one signature, then syncs the attachment view models
		/// with them.
		/// </summary>
		private async Task LoadAttachmentsAsync()
		{
			if (this.Attachments == null)
			{
				return;
			}

			var filesToDisplay = new List<IFile>();

			// Tour, Vehicle and Company are dereferenced without null checks once a station is
			// set; only a null station falls back to an empty list.
			var companyFiles = Station?.Tour.Vehicle.Company.Files.ToList() ?? new List<IFile>().ToList();

			// add all pictures for station
			filesToDisplay.AddRange(companyFiles.Where(file => file.Type == FileType.Picture && file.IsDisplayable &&
			                                                             file.ToNr == Station.Tour.CarloTourNr && file.TaNr == Station.TaNr && file.StationId == Station.CarloStationId &&
			                                                             file.Revision == null));

			// add all pictures for positions
			filesToDisplay.AddRange(companyFiles.Where(file => file.Type == FileType.PositionPicture && file.IsDisplayable &&
			                                                                 (file.TaNr == Station.TaNr ||
			                                                                 (Station.Positions?.Any(p => file.TaNr == p?.TransportOrderNumber) ?? false)) &&
			                                                                 file.Revision == null));

			// add signature
			var signatureFile = companyFiles.FirstOrDefault(file =>
				file.Type == FileType.SignatureFile && file.IsDisplayable &&
				file.ToNr == Station.Tour.CarloTourNr && file.TaNr == Station.TaNr && file.StationId == Station.CarloStationId &&
				file.Revision == null);

			if (signatureFile != null)
			{
				filesToDisplay.Add(signatureFile);
			}

			var modelViewModels =
				await this.ViewModelContext.ViewModelFactory.CreateOrUpdateViewModelsAsync(this.Attachments.Cast<IStopDetailsAttachmentViewModel>(), filesToDisplay.Select(f => (f, Station)).Cast<object>());

			await this.Attachments.UpdateAsync(modelViewModels);

			HasAttachments = Attachments.Count > 0;
		}

		/// <summary>
		/// Each of these predicates reads a configuration flag and is false when the configuration
		/// chain is null.
		/// </summary>
		private bool CanTakePicture() => ClientConfiguration?.TakePicture == true;

		private bool CanPickPicture() => ClientConfiguration?.PictureFromGallery == true;

		private bool CanAttachDocument() => ClientConfiguration?.AttachDocument == true;

		private bool CanScanDocument() => ClientConfiguration?.ScanDocument == true;

		/// <summary>
		/// The target argument is ignored; a station and at least one navigation app are enough.
		/// </summary>
		private bool CanOpenNavigation(INavigationTarget target) => Station != null && this.ViewModelContext.AvailableNavigationApps.Any();

		private bool CanOpenSignature() => this.StationConfiguration?.SignatureSetManual == true;

		private bool CanOpenChecklist() => HasChecklistForCurrentType;

		/// <summary>
		/// Requires the select-messages flag and some message to offer: either configured messages
		/// filtered by the stop type, or the plain message list.
		/// </summary>
		private bool CanStopProblem() => ClientConfiguration?.AllowToSelectMessagesForProblems == true &&
		                                 ((ClientConfiguration?.ProblemMessagesConfiguration?.Any() == true && GetProblemMessagesByStationType(Station.Type, ClientConfiguration.ProblemMessagesConfiguration)?.Any() == true) ||
		                                  ClientConfiguration?.ProblemMessages?.Any() == true);

		private bool CanStopReset() => ClientConfiguration?.StationCanBeReset == true;

		/// <summary>
		/// Adding positions is decided by StationStatusHelper for the current station.
		/// </summary>
		private bool CanPostionItems() => Station != null && this.ViewModelContext.StationStatusHelper.CreationItemAllowed(Station);

		private bool CanManually() => ClientConfiguration?.LoadingUnitReportSetManual == true;

		/// <summary>
		/// Free status selection is offered only when strict order does not apply and the stop can
		/// change status.
		/// </summary>
		private bool CanChangeState() => !HasStrictStatusOrder && StopCanChangeStatus;

		private bool CanAddOversDone() => !IsFinished;

		private bool CheckScanning() => this.ViewModelContext.BarcodeCollector.CheckScanningState(ScanningStates.AddSsccPage);

		private async Task ShowOptionalSSCCPage() => await ExecuteShowOptionalSsccCommandAsync(true);

		/// <summary>
		/// The show and hide predicates differ only in OptionalSsccViewActive, so at most one of
		/// them is enabled at a time.
		/// </summary>
		private bool CanShowShowOptionalSsccCommand() => !OptionalSsccViewActive && Station?.Type == StationType.Unloading &&
		                                                 (ClientConfiguration?.OptionalSsccViewUnloading ?? false);

		private async Task HideOptionalSSCCPage() => await ExecuteShowOptionalSsccCommandAsync(false);

		private bool CanHideOptionalSsccCommand() => OptionalSsccViewActive && Station?.Type == StationType.Unloading &&
		                                             (ClientConfiguration?.OptionalSsccViewUnloading ?? false);

		#region Commands

		private async Task ExecuteStopChangeStatusCommandAsync()
		{
			// Advances to the configured successor of the current status; all gating is left to
			// SetStatusAsync.
			var nextStatus = ClientConfiguration.GetNextStatus(StopStatus, Type);

			await SetStatusAsync(nextStatus);
		}

		/// <summary>
		/// Maps the new station status to the driving action configured for it. Other statuses,
		/// such as Incomplete or ProblemReported, leave the driving status unchanged.
		/// </summary>
		private async Task UpdateDrivingStatusBasedOnConfigurationAsync(StationStatus nextStatus)
		{
			switch (nextStatus)
			{
				case StationStatus.Arrived:
					await this.ViewModelContext.TourDataRepository.UpdateDrivingStatusAsync(ClientConfiguration.DrivingActionArrival);
					break;
				case StationStatus.Departed:
					await this.ViewModelContext.TourDataRepository.UpdateDrivingStatusAsync(ClientConfiguration.DrivingActionDeparture);
					break;
				case StationStatus.Working:
					await this.ViewModelContext.TourDataRepository.UpdateDrivingStatusAsync(ClientConfiguration.DrivingActionLoadingStart);
					break;
				case StationStatus.WorkFinished:
					await this.ViewModelContext.TourDataRepository.UpdateDrivingStatusAsync(ClientConfiguration.DrivingActionLoadingEnd);
					break;
			}
		}

		private async Task ExecuteStopSelectStatusCommandAsync()
		{
			// Offers the action texts of the statuses whose user right is None. The chosen text is
			// mapped back to its status by equality, and a choice that matches no text does
			// nothing.
			var statusArray = StatusToActionText.Where(pair => ClientConfiguration.GetUserRight(pair.Key, Type) == UserRights.None).Select(pair => pair.Value).ToArray();

			if (statusArray.Length != 0)
			{
				var chosenText = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.StationDetails_StatusSelectionTitle, statusArray);
				foreach (var status in StatusToActionText)
				{
					if (status.Value.Equals(chosenText))
					{
						await SetStatusAsync(status.Key);
						return;
					}
				}
			}
		}

		private async Task ExecuteStopResetCommandAsync()
		{
			// After confirmation the stop is set to Incomplete. Then each position's checklist
			// cache is reset and the station may receive new statuses again.
			if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Dialog_ResetStationMessage_Caption, Strings.Dialog_ResetStationMessage_Text))
			{
				await SetStatusAsync(StationStatus.Incomplete);

				foreach (var positionViewModel in this.PositionsViewModels)
				{
					positionViewModel.ResetChecklistCache();
				}

				Station.PreventNewStatus = false;
			}
		}

		private async Task ExecuteSetManuallyLoadingUnitReturnAsync()
		{
			// Opens the loading unit return only when the station has positions; the dialog result
			// is not used.
			if (Station?.Positions?.Any() == true)
			{
				await OpenLoadingUnitReturn();
			}
		}

		private async Task ExecuteStopProblemCommandAsync()
		{
			var clientConfiguration = ClientConfiguration;

			if (clientConfiguration == null)
			{
				return;
			}

			// When configured problem messages exist, the list filtered by stop type replaces the
			// plain message list.
			var problemMessages = clientConfiguration.ProblemMessages;

			if (clientConfiguration.ProblemMessagesConfiguration?.Any() == true)
			{
				problemMessages = GetProblemMessagesByStationType(Station.Type, clientConfiguration.ProblemMessagesConfiguration);
			}

			if (problemMessages == null || !problemMessages.Any())
			{
				return;
			}

			string message = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Functions_Problem, problemMessages);
			if (string.IsNullOrWhiteSpace(message))
			{
				return;
			}

			// An ordinal lookup finds the configuration entry for the chosen text. Plain messages
			// have no entry, so they go straight to the ProblemReported status.
			var problemMessage = clientConfiguration.ProblemMessagesConfiguration?.FirstOrDefault(x => x.Message.Equals(message, StringComparison.Ordinal));
			IChecklistStorage checklistStorage = null;
			IChecklist checklist = null;

			if (problemMessage != null)
			{
				// PreventNewStatus is set before the checklist opens, so it keeps its value even
				// if the checklist is cancelled.
				Station.PreventNewStatus = problemMessage.SetTourStopIncomplete;
				checklist = clientConfiguration.GetChecklistByNumber(problemMessage.CheckListNumber);
				checklistStorage = checklist != null ? await OpenStationErrorChecklist(checklist) : null;
			}

			// A confirmed and valid checklist records an error status together with the checklist;
			// any other outcome records ProblemReported with the chosen message.
			if (checklistStorage != null && checklistStorage.Valid && checklistStorage.Confirmed)
			{
				await this.ViewModelContext.TourDataRepository.SetErrorStatusAsync(Station, message, problemMessage.SetTourStopIncomplete, checklist);
			}
			else
			{
				await this.ViewModelContext.TourDataRepository.SetStationStatusAsync(Station, StationStatus.ProblemReported, message, false, false);
			}

			// A problem that marks the stop incomplete moves the page on to the next stop.
			if (problemMessage?.SetTourStopIncomplete == true)
			{
				await GotoNextStationAsync();
			}
		}

		/// <summary>
		/// Example: from a stop with Cycle 4 the page moves to the tour stop with Cycle 5. When
		/// there is none, or no tour, the page navigates back.
		/// </summary>
		private async Task GotoNextStationAsync()
		{
			var currentStationCycle = Station?.Cycle ?? 0;
			var nextStation = Station?.Tour?.Stations?.FirstOrDefault(s => s.Cycle == currentStationCycle + 1);

			if (nextStation != null)
			{
				await UpdateAsync(nextStation);
			}
			else
			{
				await this.ViewModelContext.NavigationService.BackAsync();
			}
		}

		/// <summary>
		/// Keeps the messages configured for the stop's type and those configured for All.
		/// </summary>
		private string[] GetProblemMessagesByStationType(StationType stationType, IProblemMessage[] problemMessages)
		{
			var problemMessageTourStopType = stationType == StationType.Loading ? ProblemMessageTourStopType.Loading : ProblemMessageTourStopType.Unloading;

			return problemMessages.Where(x => x.ProblemMessageTourStopType == problemMessageTourStopType || x.ProblemMessageTourStopType == ProblemMessageTourStopType.All)
				.Select(x => x.Message)
				.ToArray();
		}

		/// <summary>
		/// Picks a navigation app and opens it for the target. Installed apps are split into
		/// routing apps and address-only apps. The group comes from a dialog or the saved option,
		/// and a completed stop asks for confirmation first.
		/// </summary>
		private async Task ExecuteOpenExternalNavigationCommandAsync(INavigationTarget navigationTarget)
		{
			if (this.ViewModelContext.AvailableNavigationApps is not { } availableNavigationApps)
			{
				return;
			}

			var routables = availableNavigationApps.Where(a => a.IsAvailable && a.CanRoute).ToList();
			var notRoutables = availableNavigationApps.Where(a => a.IsAvailable && !a.CanRoute).ToList();

			var navigationAppOption = this.ViewModelContext.ConfigurationProvider.Configuration.NavigationAppOption;

			// Offer choice between routing and address targeted navigation applications only if
			//   a) there are routable and not routable navigation applications installed and
			//   b) the user did not specifiy a preference setting it in the options page.
			if (routables.Count > 0 &&
			    notRoutables.Count > 0 &&
			    this.ViewModelContext.ConfigurationProvider.Configuration.NavigationAppOption == NavigationAppOption.NotSet)
			{
				navigationAppOption = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Dialog_NavigationAppOption,
					new List<NavigationAppOption> { NavigationAppOption.Routable, NavigationAppOption.Address },
					false,
					o => o switch
					{
						NavigationAppOption.Routable => Strings.NavigationAppOptionRouting,
						NavigationAppOption.Address => Strings.NavigationAppOptionAddress,
						_ => string.Empty
					});
			}
			else if ((navigationAppOption == NavigationAppOption.Routable && routables.Count > 0) || notRoutables.Count == 0)
			{
				navigationAppOption = NavigationAppOption.Routable;
			}
			else
			{
				navigationAppOption = NavigationAppOption.Address;
			}

			// NotSet can only remain here when the choice dialog returns it.
			if (navigationAppOption == NavigationAppOption.NotSet)
			{
				return;
			}

			availableNavigationApps = navigationAppOption == NavigationAppOption.Routable ? routables : notRoutables;

			// Example: with no available apps at all, Routing is chosen and the empty list leads
			// to this error message.
			if (availableNavigationApps.Count <= 0)
			{
				Log.Warn("Can not start an external navigation application because there is none available.");
				await this.ViewModelContext.NavigationService.DisplayMessageAlertAsync(Strings.Dialog_Error_Caption, Strings.Dialog_Error_NavigationNotAvailable);
				return;
			}


			// A stop that can finish and is finished asks first; confirming the prompt continues
			// with navigation.
			var stopAlreadyCompleted = this.ViewModelContext.StationStatusHelper.CanFinish(Station) && this.ViewModelContext.StationStatusHelper.IsFinished(Station);

			if (stopAlreadyCompleted)
			{
				stopAlreadyCompleted = !await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.StationDetail_CompleteStopNavigationPrompt_Title, Strings.StationDetail_CompleteStopNavigationPrompt);
			}

			if (stopAlreadyCompleted)
			{
				Log.Info("User aborted navigation because the stop is already completed.");
				return;
			}

			// A single app is used without asking; with several, the user picks one by display
			// name.
			var selectedApp = availableNavigationApps.Count == 1
				? availableNavigationApps[0]
				: await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.StationDetail_NavigationHeader,
					availableNavigationApps,
					true,
					navApp => navApp.DisplayName);

			// ReSharper disable once InvertIf
			if (selectedApp != null)
			{
				selectedApp.OpenNavigationApplication(navigationTarget, null, Contracts.Enums.NavigationMode.Driving);
			}
		}

		private bool CanCall()
		{
			// Either the contact mobile or the contact telephone is enough.
			return !string.IsNullOrWhiteSpace(Station.ContactMobile) || !string.IsNullOrWhiteSpace(ContactTelephone);
		}

		private async Task ExecuteCallContactCommandAsync()
		{
			// The mobile number is listed before the telephone number. The chosen number is
			// dialled through a tel: URI.
			var phoneNumberList = new List<string>();

			if (!string.IsNullOrWhiteSpace(Station.ContactMobile))
			{
				phoneNumberList.Add(Station.ContactMobile);
			}

			if (!string.IsNullOrWhiteSpace(ContactTelephone))
			{
				phoneNumberList.Add(ContactTelephone);
			}

			var chosenText = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(string.Format(Strings.StationDetails_Call, ContactName), phoneNumberList.ToArray());

			if (!string.IsNullOrWhiteSpace(chosenText))
			{
				await Launcher.OpenAsync(new Uri("tel:" + chosenText));
			}
		}

		private async Task ExecuteTakePictureCommandAsync()
		{
			// Captured at the factory's medium quality profile and attached through
			// AttachFileAsync.
			var mediaFile = await this.ViewModelContext.AttachmentsFactory.TakePictureAsync(this.ViewModelContext.AttachmentsFactory.MediumQualityProfile);

			await AttachFileAsync(mediaFile);
		}

		private async Task ExecutePickPictureCommandAsync()
		{
			var photoFiles = await this.ViewModelContext.AttachmentsFactory.PickGalleryPicturesAsync(this.ViewModelContext.AttachmentsFactory.MediumQualityProfile);

			// Picked files are attached one after another, and each one is disposed by
			// AttachFileAsync.
			foreach (var mediaFile in photoFiles)
			{
				await AttachFileAsync(mediaFile);
			}
		}

		private async Task ExecuteAttachDocumentCommandAsync()
		{
			var photoFiles = await this.ViewModelContext.AttachmentsFactory.PickDocumentsAsync();

			foreach (var documentFiles in photoFiles)
			{
				await AttachFileAsync(documentFiles);
			}
		}

		private async Task ExecuteScanDocumentCommandAsync()
		{
			// The scanning session is disposed at the end. Its PDF is attached only when the
			// scanning page reports success.
			using (var scanning = await this.ViewModelContext.AttachmentsFactory.ScanDocumentAsync())
			{
				if (scanning != null)
				{
					if (await this.ViewModelContext.NavigationService.ShowDocumentScanningPageAsync(scanning))
					{
						var pdfFile = await scanning.GetFileAsync();

						await AttachFileAsync(pdfFile);
					}
				}
			}
		}

		private void ExecuteAddSsccDoneCommand()
		{
			// Clears the current position and leaves the AddSsccPage scanning state.
			this.ViewModelContext.BarcodeCollector.CurrentPosition = null;
			this.ViewModelContext.BarcodeCollector.RemoveState(ScanningStates.AddSsccPage);
		}

		private async Task ExecuteOpenChecklistCommandAsync()
		{
			var storage = await OpenStationChecklist(GetCurrentChecklistNumber());

			// A valid, confirmed checklist is recorded as the ChecklistDone status.
			if (storage != null && storage.Valid && storage.Confirmed)
			{
				await this.ViewModelContext.TourDataRepository.SetStationStatusAsync(Station, StationStatus.ChecklistDone, string.Empty, false, true);
			}
		}

		private async Task ExecuteOpenSignatureCommandAsync()
		{
			await OpenStationSignatureAsync();
		}

		private async Task ExecuteAddPostionCommandAsync()
		{
			await this.ViewModelContext.NavigationService.ShowOrderItemDialogAsync(this.ViewModelContext.TourDataRepository.CreateOrderItem(Station));
		}

		private async Task ExecuteShowOptionalSsccCommandAsync(bool show)
		{
			// Persists the choice under the preference key that UpdateView reads, notifies other
			// views over the message bus, and reloads positions because their ordering depends on
			// this flag.
			AppPreferences.Save("19FDB406-931B8125-94EE-4EB4-A392-9867538040DB", show);
			OptionalSsccViewActive = show;
			this.ViewModelContext.MessageBus.Send("OptionalSsccViewUnloadingChanged");

			await LoadPositionsAsync();
		}

		/// <summary>
		/// Returns the loading or unloading checklist number for the current Type. It is 0 without
		/// configuration or for other types, and callers treat 0 as no checklist.
		/// </summary>
		private long GetCurrentChecklistNumber()
		{
			var config = StationConfiguration;
			if (config != null)
			{
				switch (Type)
				{
					case StationType.Unloading:
						return config.UnloadingChecklistNumber;
					case StationType.Loading:
						return config.LoadingChecklistNumber;
				}
			}

			return 0;
		}

		private bool CheckTriggerConditionForSignature(StationStatus nextStatus)
		{
			var config = StationConfiguration;
			if (config != null)
			{
				switch (Type)
				{
					case StationType.Unloading:
						return CheckTriggerCondition(config.SignatureUnloadingAction, nextStatus);
					case StationType.Loading:
						return CheckTriggerCondition(config.SignatureLoadingAction, nextStatus);
				}
			}

			return false;
		}

		private bool CheckTriggerConditionForChecklist(StationStatus nextStatus)
		{
			var config = StationConfiguration;
			if (config != null)
			{
				switch (Type)
				{
					case StationType.Unloading:
						return CheckTriggerCondition(config.UnloadingChecklistAction, nextStatus);
					case StationType.Loading:
						return CheckTriggerCondition(config.LoadingChecklistAction, nextStatus);
				}
			}

			return false;
		}

		/// <summary>
		/// Unlike the signature and checklist triggers, this reads the client configuration rather
		/// than the station configuration.
		/// </summary>
		private bool CheckTriggerConditionForLoadingUnitReturn(StationStatus nextStatus)
		{
			var config = ClientConfiguration;
			if (config != null)
			{
				switch (Type)
				{
					case StationType.Unloading:
						return CheckTriggerCondition(config.LoadingUnitReportUnloadingAction, nextStatus);
					case StationType.Loading:
						return CheckTriggerCondition(config.LoadingUnitReportLoadingAction, nextStatus);
				}
			}

			return false;
		}

		/// <summary>
		/// Maps each trigger to the one status that fires it; triggers without a case never fire.
		/// </summary>
		private bool CheckTriggerCondition(ActionTrigger actionTrigger, StationStatus nextStatus)
		{
			switch (actionTrigger)
			{
				case ActionTrigger.OnArrived:
					return nextStatus == StationStatus.Arrived;
				case ActionTrigger.OnWorkStarted:
					return nextStatus == StationStatus.Working;
				case ActionTrigger.OnWorkFinished:
					return nextStatus == StationStatus.WorkFinished;
				case ActionTrigger.OnDeparted:
					return nextStatus == StationStatus.Departed;

			}

			return false;
		}

		private Task<bool?> OpenStationSignatureAsync()
		{
			return this.ViewModelContext.NavigationService.SignatureAsync(Station);
		}

		private Task<bool?> OpenLoadingUnitReturn()
		{
			return this.ViewModelContext.NavigationService.ShowLoadingUnitReturnAsync(Station);
		}

		/// <summary>
		/// The number is only used to check that the checklist exists; which checklist is shown is
		/// left to the navigation service, which receives the station.
		/// </summary>
		private async Task<IChecklistStorage> OpenStationChecklist(long checklistNumber)
		{
			// Open the checklist only if it exists and can be loaded.
			if (checklistNumber > 0 && ClientConfiguration.GetChecklistByNumber(checklistNumber) != null)
			{
				return await this.ViewModelContext.NavigationService.ShowChecklistAsync(Station);
			}

			return null;
		}

		/// <summary>
		/// A null checklist yields null without opening a page.
		/// </summary>
		private async Task<IChecklistStorage> OpenStationErrorChecklist(IChecklist checklist)
		{
			return checklist == null
				? null
				: await this.ViewModelContext.NavigationService.ShowChecklistAsync(Station, checklist);
		}

		/// <summary>
		/// Only shows the refresh indicator for half a second; it does not reload any data.
		/// </summary>
		private async Task ExecuteRefreshCommandAsync()
		{
			IsRefreshing = true;
			await Task.Delay(500);
			IsRefreshing = false;
		}
		#endregion
	}
}
