/*
 * Drives the tour detail screen: it listens to the station view's tour and station events, changes
 * tour and station status through Communication and refreshes the view with the actions the
 * current status allows. Declining, resetting and ending ask a dialog question first and act only
 * if it is not cancelled. Starting and ending can instead open a configured checklist under
 * TourChecklistCode, and OnActivityResult applies the status when it returns. Each status change
 * also sets the driving state through the IDrivingStatus service bound in the constructor.
 */
using System;
using System.IO;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	public class M4ATourDetailsPresenter : M4ATourPresenterBase
	{
		#region Constants

		private const int TourChecklistCode = 2016020501;

		#endregion

		#region Fields

		private readonly IStationInteraction stationInteraction;
		private readonly IStationStatusInteraction stationStatusInteraction;

		/// <summary>
		/// Bundle handed to new interactions; it starts as the incoming parameter bundle and is
		/// replaced with a station bundle whenever a station is shown or activated.
		/// </summary>
		private object parameters;
		/// <summary>
		/// Set only while the IDrivingStatus service is connected, through OnServiceConnect and
		/// OnServiceDisconnect; null otherwise.
		/// </summary>
		private IDrivingStatus drivingStatus;
		/// <summary>
		/// Tour event of the last decline, reset or end request, read back by the dialog handler
		/// once the question is answered.
		/// </summary>
		private TourEventArgs lastTourEventArgs;
		private IDialogInteraction dialogInteraction;

		private M4AStationDetailsPresenter detailsPresenter;

		#endregion Fields

		#region Constructors

		public M4ATourDetailsPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
			: base(interaction, serviceProvider)
		{
			parameters = interaction.GetParameterBundle();
			stationInteraction = interaction.GetSubInteraction<IStationInteraction>();
			stationInteraction.DeclineTour += StationInteractionDeclineTour;
			stationInteraction.AcceptTour += StationInteractionAcceptTour;
			stationInteraction.StartTour += StationInteractionStartTour;
			stationInteraction.ResetTour += StationInteractionResetTour;
			stationInteraction.EndTour += StationInteractionEndTour;
			stationInteraction.ShowDetails += StationInteractionShowDetails;
			stationInteraction.DirectStationStatus += StationInteractionDirectStationStatus;
			stationInteraction.RequestPossibleTourActions += StationInteractionRequestPossibleTourActions;
			stationInteraction.ReorderStations += StationInteractionReorderStations;

			// Only an interaction that offers station details gets the nested presenter;
			// UpdateInteraction passes a station to the view only when it exists.
			if (interaction.GetSubInteraction<IStationDetailInteraction>() != null)
			{
				detailsPresenter = new M4AStationDetailsPresenter(interaction, serviceProvider);
				detailsPresenter.RequestStationActivation += StationDetailsRequestStationActivation;
			}

			stationStatusInteraction = interaction.GetSubInteraction<IStationStatusInteraction>();
			BindService<IDrivingStatus>();
		}

		private IDialogInteraction DialogInteraction
		{
			get
			{
				// Fetched lazily and cached; a null result is not cached, so it is asked for again
				// on the next access. Dispose clears the cache.
				return dialogInteraction ?? (dialogInteraction = GetSubInteraction<IDialogInteraction>());
			}
		}

		#endregion

		#region Methods

		protected override void SynchronizationOccurred()
		{
			RunOnUiThread(UpdateInteraction);
		}

		protected override void FileAdded()
		{
		}

		protected override void Dispose(bool disposing)
		{
			stationInteraction.DeclineTour -= StationInteractionDeclineTour;
			stationInteraction.AcceptTour -= StationInteractionAcceptTour;
			stationInteraction.StartTour -= StationInteractionStartTour;
			stationInteraction.ResetTour -= StationInteractionResetTour;
			stationInteraction.EndTour -= StationInteractionEndTour;

			stationInteraction.ShowDetails -= StationInteractionShowDetails;

			stationInteraction.DirectStationStatus -= StationInteractionDirectStationStatus;
			stationInteraction.RequestPossibleTourActions -= StationInteractionRequestPossibleTourActions;
			stationInteraction.ReorderStations -= StationInteractionReorderStations;
			dialogInteraction = null;

			if (detailsPresenter != null)
			{
				detailsPresenter.RequestStationActivation -= StationDetailsRequestStationActivation;
				detailsPresenter.Dispose();
				detailsPresenter = null;
			}

			UnbindService(drivingStatus);

			base.Dispose(disposing);
		}

		protected override void OnServiceDisconnect(Type serviceType, object service)
		{
			base.OnServiceDisconnect(serviceType, service);

			if (typeof(IDrivingStatus) == serviceType)
			{
				drivingStatus = null;
			}
		}

		protected override void OnServiceConnect(Type serviceType, object service)
		{
			base.OnServiceConnect(serviceType, service);

			if (typeof(IDrivingStatus) == serviceType)
			{
				drivingStatus = (IDrivingStatus)service;
			}
		}

		protected override void OnActivityResult(bool resultCode, int requestCode, object resultBundle)
		{
			Log.DebugFormat("OnActivityResult {0} {1} {2}", resultCode, requestCode, resultBundle);

			// Only results of the tour start or end checklist that carry a bundle are handled.
			if (requestCode != TourChecklistCode || resultBundle == null)
			{
				return;
			}

			// The bundle proxy is not available yet, so this call is retried on the UI thread with
			// the same result.
			if (BundleProxy == null)
			{
				RunOnUiThread(() => OnActivityResult(resultCode, requestCode, resultBundle));
				return;
			}

			base.OnActivityResult(resultCode, requestCode, resultBundle);

			// The bundle carries the status the tour should move to: Started from
			// StationInteractionStartTour, Finished from EndDialogFinished; any other value is
			// rejected.
			var tourStatusValue = (TourStatus)(short)BundleProxy.GetInt(resultBundle, "Pelbevio.InTouch.Presentation.M4A.TourStatus");
			if (tourStatusValue != TourStatus.Started && tourStatusValue != TourStatus.Finished)
			{
				Log.WarnFormat("OnActivityResult invalid status code {0}", tourStatusValue);
				return;
			}

			var checklistNumber = BundleProxy.GetLong(resultBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber");
			var source = ClientConfiguration.GetChecklistByNumber(checklistNumber);
			if (source == null)
			{
				Log.WarnFormat("OnActivityResult unknown checklist {0}", checklistNumber);
				return;
			}

			// An unfinished checklist blocks the status change only when it is mandatory; an
			// optional one that was cancelled still moves the tour on.
			if (source.IsMandatory && !resultCode)
			{
				Log.WarnFormat("OnActivityResult mandatory checklist not finished {0}", checklistNumber);
				return;
			}

			// The storage is looked up under the tour id with type Tour, the same key the start
			// and end bundles carry; a Finished status also closes this screen.
			var checklistStorage = Communication.GetChecklistStorage(Tour.Id.ToString(), StorageType.Tour, source);

			SetTourStatus(Tour, tourStatusValue, tourStatusValue == TourStatus.Finished, checklistStorage);
		}

		protected override object GetParameterBundle()
		{
			return parameters;
		}

		private void UpdateInteraction()
		{
			// Without a tour the main interaction is shown instead and nothing else is updated.
			var presentationTour = Tour;
			if (presentationTour == null)
			{
				ShowMainInteraction(true);
				return;
			}

			// A tour first shown while Downloaded is marked Received.
			if (presentationTour.Status == TourStatus.Downloaded)
			{
				Communication.SetTourStatus(presentationTour, TourStatus.Received, null);
			}

			IPresentationStation station = null;
			if (detailsPresenter != null)
			{
				station = Station;
			}

			stationStatusInteraction.UserRightArrival = ClientConfiguration.UserRightArrival;
			stationStatusInteraction.UserRightBeginLoadingUnloading = ClientConfiguration.UserRightBeginLoadingUnloading;
			stationStatusInteraction.UserRightEndLoadingUnloading = ClientConfiguration.UserRightEndLoadingUnloading;
			stationStatusInteraction.UserRightDeparture = ClientConfiguration.UserRightDeparture;
			stationStatusInteraction.ReportProblemsEnabled = ClientConfiguration.AllowToSelectMessagesForProblems;
			stationStatusInteraction.StationResetEnabled = ClientConfiguration.StationCanBeReset;

			UpdateView(presentationTour, station);
		}

		private void StationInteractionShowDetails(object sender, StationEventArgs e)
		{
			parameters = CreateStationBundle(e.Station);
			// Outside master-details mode a separate station detail interaction is started with
			// the new bundle and request code -1; otherwise the nested presenter shows the station
			// in place.
			if (!stationInteraction.IsMasterDetailsMode)
			{
				StartInteraction(typeof(IStationDetailInteraction), parameters, -1);
				return;
			}

			detailsPresenter.ShowStation(e.Station);
		}

		private void StationDetailsRequestStationActivation(object sender, StationEventArgs e)
		{
			parameters = CreateStationBundle(e.Station);
			UpdateInteraction();
		}

		private void StationInteractionAcceptTour(object sender, TourEventArgs e)
		{
			// Accepting keeps the screen open and only refreshes it.
			SetTourStatus(e.Tour, TourStatus.Accepted, false);
		}

		private void StationInteractionDeclineTour(object sender, TourEventArgs e)
		{
			// Without a dialog interaction no question is asked and the tour is not declined; only
			// the event is remembered.
			if (DialogInteraction != null)
			{
				DialogInteraction.Finished += DeclineDialogFinished;
				DialogInteraction.Show(DialogQuestionType.DeclineTour);
			}

			lastTourEventArgs = e;
		}

		private void DeclineDialogFinished(object sender, Contracts.Presentation.CancelEventArgs e)
		{
			// Declining closes this screen after the status change.
			if (!e.Cancel)
			{
				SetTourStatus(lastTourEventArgs.Tour, TourStatus.Declined, true);
			}

			DialogInteraction.Finished -= DeclineDialogFinished;
		}

		private void StationInteractionResetTour(object sender, TourEventArgs e)
		{
			if (DialogInteraction != null)
			{
				DialogInteraction.Finished += ResetDialogFinished;
				DialogInteraction.Show(DialogQuestionType.ResetTour);
			}

			lastTourEventArgs = e;
		}

		private void ResetDialogFinished(object sender, Contracts.Presentation.CancelEventArgs e)
		{
			if (!e.Cancel)
			{
				// All stations go back to WAY before the tour status becomes Reset; the screen
				// stays open.
				SetStationsStatus(lastTourEventArgs.Tour.AllStations, StationStatus.WAY, true);
				SetTourStatus(lastTourEventArgs.Tour, TourStatus.Reset, false);
			}

			DialogInteraction.Finished -= ResetDialogFinished;
		}

		private void StationInteractionStartTour(object sender, TourEventArgs e)
		{
			// With a start checklist number above zero, the tour status is set only after the
			// checklist returns to OnActivityResult, and if that number resolves to no checklist
			// the tour is left as it is. Without such a number the tour is started right away.
			if (ClientConfiguration.TourStartChecklistNumber > 0L)
			{
				if (ClientConfiguration.GetChecklistByNumber(ClientConfiguration.TourStartChecklistNumber) != null)
				{
					// The checklist bundle extends the current parameters with the checklist
					// number, the target status and the storage key that OnActivityResult reads
					// back.
					var checklistBundle = BundleProxy.Create(parameters);
					BundleProxy.PutLong(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber", ClientConfiguration.TourStartChecklistNumber);
					BundleProxy.PutInt(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.TourStatus", (int)TourStatus.Started);
					BundleProxy.PutInt(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag", (int)StorageType.Tour);
					BundleProxy.PutString(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag", Tour.Id.ToString());

					StartInteraction(typeof(IChecklistInteraction), checklistBundle, TourChecklistCode);
				}
			}
			else
			{
				SetTourStatus(e.Tour, TourStatus.Started, false);
			}
		}

		private void EndDialogFinished(object sender, Contracts.Presentation.CancelEventArgs e)
		{
			if (!e.Cancel)
			{
				// Same as the start path: with an end checklist configured the Finished status
				// waits for OnActivityResult, otherwise the tour is finished and the screen closed
				// at once.
				if (ClientConfiguration.TourEndChecklistNumber > 0L)
				{
					if (ClientConfiguration.GetChecklistByNumber(ClientConfiguration.TourEndChecklistNumber) != null)
					{
						var checklistBundle = BundleProxy.Create(parameters);
						BundleProxy.PutLong(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber", ClientConfiguration.TourEndChecklistNumber);
						BundleProxy.PutInt(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.TourStatus", (int)TourStatus.Finished);
						BundleProxy.PutInt(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag", (int)StorageType.Tour);
						BundleProxy.PutString(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag", Tour.Id.ToString());

						StartInteraction(typeof(IChecklistInteraction), checklistBundle, TourChecklistCode);
					}
				}
				else
				{
					SetTourStatus(lastTourEventArgs.Tour, TourStatus.Finished, true);
				}
			}

			DialogInteraction.Finished -= EndDialogFinished;
		}

		private void StationInteractionEndTour(object sender, TourEventArgs e)
		{
			// Computed before the dialog so the question can differ when start or destination
			// stops are still open.
			bool allStationsAreDone = GetAllStationsAreDone(e.Tour);

			if (DialogInteraction != null)
			{
				DialogInteraction.Finished += EndDialogFinished;
				if (allStationsAreDone)
				{
					DialogInteraction.Show(DialogQuestionType.FinishTour);
				}
				else
				{
					DialogInteraction.Show(DialogQuestionType.FinishTourIncomplete);
				}
			}

			lastTourEventArgs = e;
		}

		private void StationInteractionDirectStationStatus(object sender, StationStatusEventArgs e)
		{
			try
			{
				// Errors from changing the selected stations' status are logged and not passed
				// back to the view's event.
				SetStationsStatus(stationInteraction.SelectedStations, e.StationStatus, false);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		private void StationInteractionRequestPossibleTourActions(object sender, TourEventArgs e)
		{
			SetPossibleActions(e.Tour);
		}

		private bool GetAllStationsAreDone(IPresentationTour tour)
		{
			// Only start and destination stops are checked: each must be finished or have a
			// problem reported, where a null flag counts as not reported. Other stop types always
			// pass, and a tour with no stops counts as done.
			return tour.OrderedStations.All(s =>
			{
				if (s.Type == StationType.Start || s.Type == StationType.Destination)
				{
					if (!s.IsFinished())
					{
						return s.ProblemReported ?? false;
					}
				}

				return true;
			});
		}

		private bool SetDrivingStatus(DrivingStateAction action)
		{
			// Each action maps to a driving state stamped with the current UTC time; DoNothing
			// returns true and every other case returns false. The state-setting cases need
			// drivingStatus to be connected.
			switch (action)
			{
				case DrivingStateAction.WorkStart:
					drivingStatus.SetCurrentDrivingState(DrivingState.Work, DateTime.UtcNow);
					break;

				case DrivingStateAction.BreakStart:
					drivingStatus.SetCurrentDrivingState(DrivingState.Break, DateTime.UtcNow);
					break;

				case DrivingStateAction.DrivingStart:
					drivingStatus.SetCurrentDrivingState(DrivingState.Driving, DateTime.UtcNow);
					break;

				case DrivingStateAction.End:
					drivingStatus.SetCurrentDrivingState(DrivingState.Stopped, DateTime.UtcNow);
					break;

				case DrivingStateAction.DoNothing:
					return true;

				case DrivingStateAction.Incomplete:
				default:
					return false;
			}

			return false;
		}

		private void SetDrivingPeriodFromConfiguration(TourStatus tourStatus)
		{
			if (ClientConfiguration == null)
			{
				return;
			}

			// Only Started and Finished trigger a configured driving action; other statuses leave
			// the driving state alone.
			switch (tourStatus)
			{
				case TourStatus.Started:
					SetDrivingStatus(ClientConfiguration.DrivingActionTourStart);
					break;

				case TourStatus.Finished:
					SetDrivingStatus(ClientConfiguration.DrivingActionTourEnd);
					break;
			}
		}

		private void SetTourStatus(IPresentationTour tour, TourStatus newTourStatus, bool finishCurrent, IChecklistStorage checklist = null)
		{
			// Order: the status is saved, the driving state follows, then either the view is
			// refreshed with no station selected or, when finishCurrent is true, the interaction
			// finishes.
			Communication.SetTourStatus(tour, newTourStatus, checklist);

			SetDrivingPeriodFromConfiguration(newTourStatus);

			if (!finishCurrent)
			{
				UpdateView(tour, null);
				return;
			}

			FinishInteraction();
		}

		private void StationInteractionReorderStations(object sender, ReorderStationsEventArgs e)
		{
			if (StationStorage != null)
			{
				// The array index becomes the stop's order, so the first stop gets 0. The finished
				// stops the list hides keep their places ahead of the edited ones, so that each stop
				// of the tour has an order.
				var stations = Tour.AllStations.Where(s => e.OrderedStations.All(o => o.Id != s.Id)).Concat(e.OrderedStations).ToArray();
				// For example, with stops A, B, C, D and an edited list D, C, the array is A, B,
				// D, C and the stops get orders 0 to 3.
				for (var i = 0; i < stations.Length; i++)
				{
					StationStorage.SetStationOrder(stations[i], i);
				}

				((IInTouchStorage)StationStorage).Save();
			}

			// The view is refreshed even when there is no station storage and nothing was saved.
			UpdateInteraction();
		}

		private void UpdateView(IPresentationTour presentationTour, IPresentationStation station)
		{
			RunOnUiThread(() =>
			{
				stationInteraction.Update(presentationTour, station);
				SetPossibleActions(presentationTour);
			});
		}

		private void SetPossibleActions(IPresentationTour tour)
		{
			// Every tour from Communication is checked, this one included, so no tour can be
			// started while any tour is Started.
			var anyInProgress = Communication.AccessTourData().Any(t => t.Status == TourStatus.Started);

			// All four flags are cleared first, so a status not named below, such as Declined,
			// leaves every tour action disabled.
			stationInteraction.TourAcceptAllowed = false;
			stationInteraction.TourStartAllowed = false;
			stationInteraction.TourEndAllowed = false;
			stationInteraction.TourResetAllowed = false;

			if (ClientConfiguration == null)
			{
				// Without configuration, Downloaded, Received and Reset tours can only be
				// accepted.
				switch (tour.Status)
				{
					case TourStatus.Declined:
						break;

					case TourStatus.Downloaded:
					case TourStatus.Received:
					case TourStatus.Reset:
						stationInteraction.TourAcceptAllowed = true;
						break;

					case TourStatus.Started:
						stationInteraction.TourStartAllowed = true;
						stationInteraction.TourResetAllowed = true;
						break;

					case TourStatus.Accepted:
						stationInteraction.TourStartAllowed = !anyInProgress; // no start if another tour is in progress
						break;
				}
			}
			else
			{
				switch (tour.Status)
				{
					case TourStatus.Declined:
						break;

					case TourStatus.Started:
						// Ending is offered when incomplete finishing is allowed or all start and
						// destination stops are done.
						if (ClientConfiguration.TourIncompleteFinishEnabled || GetAllStationsAreDone(tour))
						{
							stationInteraction.TourEndAllowed = true;
						}

						if (ClientConfiguration.TourResetEnabled)
						{
							stationInteraction.TourResetAllowed = true;
						}

						break;

					case TourStatus.Accepted:
						stationInteraction.TourStartAllowed = !anyInProgress; // no start if another tour is in progress
						break;

					case TourStatus.Downloaded:
					case TourStatus.Received:
					case TourStatus.Reset:
						// ForceTourAccept makes such a tour be accepted first; without it the tour
						// can be started directly, unless another tour is in progress.
						if (ClientConfiguration.ForceTourAccept)
						{
							stationInteraction.TourAcceptAllowed = true;
						}
						else
						{
							stationInteraction.TourStartAllowed = !anyInProgress;
						}
						break;
				}
			}

			// Each stop row is enabled by whether its status can change; the stop list is copied
			// before the loop.
			foreach (var iStop in tour.OrderedStations.ToList())
			{
				stationInteraction.SetStationItemActive(iStop, iStop.CanStationStatusChange());
			}
		}

		#endregion
	}
}
