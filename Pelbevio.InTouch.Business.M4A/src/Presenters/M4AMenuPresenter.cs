/*
 * Drives the main menu view. Menu requests start other interactions, trigger a data
 * synchronization, set a driving state or log off, while four bound services feed state back into
 * the view. Each service reference is filled in OnServiceConnect, where the presenter subscribes
 * to that service's events and pushes current values into the view at once. OnServiceDisconnect
 * detaches and clears the communication, driving-status and log-on references. Callbacks that
 * update the view post their work with RunOnUiThread and check menuInteraction for null, because
 * Dispose sets it to null. Both log-off requests go through the log-on process and return to the
 * main interaction with false.
 */
using System;
using System.Linq;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.Mobile.Common.Business;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	/// <summary>
	/// Menu presenter
	/// </summary>
	public class M4AMenuPresenter : M4APresenter
	{
		#region Private Fields

		/// <summary>
		/// Null when the interaction has no menu sub-interaction, and set to null by Dispose; every
		/// later use checks it.
		/// </summary>
		private IMenuInteraction menuInteraction;

		/// <summary>
		/// Set while the internet communication service is connected. Provides client
		/// configuration, offline state, login state and manual synchronization.
		/// </summary>
		private IInternetCommunication communication;

		/// <summary>
		/// Driving-state service; the menu both writes to it and shows its changes.
		/// </summary>
		private IDrivingStatus drivingStatus;

		/// <summary>
		/// Unlike the other services, it is stored even if the connected object is null.
		/// </summary>
		private IM4ALogOnProcess logonProcess;

		private IGps gpsProvider;
		#endregion

		#region Constructor / Destructor

		public M4AMenuPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
			: base(interaction, serviceProvider)
		{
			menuInteraction = interaction.GetSubInteraction<IMenuInteraction>();

			// Events are hooked only when a menu view exists; Dispose repeats the same check
			// before unhooking.
			if (menuInteraction != null)
			{
				menuInteraction.LogOffRequest += MenuInteractionLogOffRequest;
				menuInteraction.CompanyLogOffRequest += MenuInteractionCompanyLogOffRequest;
				menuInteraction.ApplicationQuitRequest += MenuInteractionApplicationQuitRequest;
				menuInteraction.OptionsRequest += MenuInteractionOptionsRequest;
				menuInteraction.MessageRequest += MenuInteractionMessageRequest;
				menuInteraction.RefreshRequest += MenuInteractionRefreshRequest;
				menuInteraction.TourRequest += MenuInteractionTourRequest;
				menuInteraction.ChecklistsRequest += MenuInteractionChecklistsRequest;
				menuInteraction.DirectDrivingStateSet += DrivingStateChangeMessageDrivingStateChangeSet;
			}

			// Each service arrives later through OnServiceConnect; until then its field stays
			// null, and handlers that use it check for that.
			BindService<IInternetCommunication>();
			BindService<IDrivingStatus>();
			BindService<IM4ALogOnProcess>();
			BindService<IGps>();
		}
		#endregion

		#region Protected Methods


		protected override void Dispose(bool disposing)
		{
			if (menuInteraction != null)
			{
				menuInteraction.LogOffRequest -= MenuInteractionLogOffRequest;
				menuInteraction.CompanyLogOffRequest -= MenuInteractionCompanyLogOffRequest;
				menuInteraction.ApplicationQuitRequest -= MenuInteractionApplicationQuitRequest;
				menuInteraction.OptionsRequest -= MenuInteractionOptionsRequest;
				menuInteraction.ChecklistsRequest -= MenuInteractionChecklistsRequest;
				menuInteraction.MessageRequest -= MenuInteractionMessageRequest;
				menuInteraction.DirectDrivingStateSet -= DrivingStateChangeMessageDrivingStateChangeSet;

				menuInteraction.RefreshRequest -= MenuInteractionRefreshRequest;
				menuInteraction.TourRequest -= MenuInteractionTourRequest;

				menuInteraction = null;
			}

			// The GPS handler is detached only here, since OnServiceDisconnect has no IGps branch.
			if (gpsProvider != null)
				gpsProvider.GpsStateChanged -= GpsStateChanged;

			UnbindService<IInternetCommunication>(communication);
			UnbindService<IDrivingStatus>(drivingStatus);
			UnbindService<IM4ALogOnProcess>(logonProcess);
			UnbindService<IGps>(gpsProvider);
		}



	


		protected override void OnServiceConnect(Type serviceType, object service)
		{
			if (typeof(IInternetCommunication) == serviceType && service != null)
			{
				communication = (IInternetCommunication)service;

				// Hook on to the events
				communication.SynchronizationOccurred += CommunicationSynchronizationOccurred;
				communication.SynchronizationFailed += CommunicationSynchronizationFailed;

				// The direct call applies the current client configuration to the menu without
				// waiting for a synchronization event.
				CommunicationSynchronizationOccurred(null, EventArgs.Empty);

				// When the service reports not logged in, the presenter returns to the main
				// interaction with false, as after a log-off.
				if (!communication.LoggedIn)
				{
					Log.Warn("Application is not logged in, go back to login screen");
					ShowMainInteraction(false);
				}
			}
			else if (typeof(IDrivingStatus) == serviceType && service != null)
			{
				drivingStatus = (IDrivingStatus)service;
				drivingStatus.DrivingStateChanged += DrivingStatusDrivingStateChanged;

				// A timestamp with year 2000 or earlier is treated as no recorded state. For
				// example, a default DateTime (year 1) is skipped, and the menu keeps its initial
				// driving state.
				if (menuInteraction != null && drivingStatus.Timestamp.Year > 2000)
				{
					// Set the last driving state
					menuInteraction.SetDrivingState(drivingStatus.CurrentDrivingState, drivingStatus.Timestamp.ToLocalTime());
				}
			}
			else if (typeof(IM4ALogOnProcess) == serviceType)
			{
				logonProcess = (IM4ALogOnProcess)service;
			}
			else if (typeof(IGps) == serviceType && service != null)
			{
				gpsProvider = (IGps)service;
				gpsProvider.GpsStateChanged += GpsStateChanged;
				// Called once with null arguments; the handler ignores them and reads the
				// provider's current GpsState.
				GpsStateChanged(null, null);
			}
		}

		protected override void OnServiceDisconnect(Type serviceType, object service)
		{
			if (typeof(IInternetCommunication) == serviceType && service != null)
			{
				// unhook from the events
				communication.SynchronizationOccurred -= CommunicationSynchronizationOccurred;
				communication.SynchronizationFailed -= CommunicationSynchronizationFailed;
				communication = null;
			}
			else if (typeof(IDrivingStatus) == serviceType)
			{
				// Unhooks before clearing, so no later driving-state change reaches this
				// presenter.
				drivingStatus.DrivingStateChanged -= DrivingStatusDrivingStateChanged;
				drivingStatus = null;
			}
			else if (typeof(IM4ALogOnProcess) == serviceType)
			{
				logonProcess = null;
			}
		}
		#endregion

		#region Private Methods


		private void CommunicationSynchronizationOccurred(object sender, EventArgs e)
		{
			// Configuration is read before switching to the UI thread. With no communication or no
			// configuration the method returns and the menu is left unchanged.
			var clientConfiguration =
				communication != null
				? communication.AccessConfiguration()
				: null;

			if (clientConfiguration == null)
			{
				return;
			}

			RunOnUiThread(() =>
			{
				if (menuInteraction != null)
				{
					menuInteraction.AllowApplicationExit = clientConfiguration.AllowApplicationExit;
					menuInteraction.AllowCompanyLogoff = clientConfiguration.ReassociateCompany;
					menuInteraction.HideDrivingPeriods = clientConfiguration.HideDrivingPeriods;
					menuInteraction.ComunicationProblem = communication.Offline;
					// Checklists are allowed only when the general checklist number list exists
					// and has at least one entry.
					menuInteraction.AllowChecklist = clientConfiguration.GeneralChecklistsNumbers != null && clientConfiguration.GeneralChecklistsNumbers.Any();
					menuInteraction.ShowEdit = clientConfiguration.StationsCanReorder;
				}
			});
		}

		private void CommunicationSynchronizationFailed(object sender, EventArgs e)
		{
			RunOnUiThread(() =>
			{
				if (menuInteraction != null)
				{
					// Only the offline flag is updated on failure; the configuration-based flags
					// keep their last values.
					menuInteraction.ComunicationProblem = communication.Offline;
				}
			});
		}


		private void GpsStateChanged(object sender, GpsStateChangedEventArgs e)
		{
			RunOnUiThread(() =>
				{
					if (menuInteraction != null)
					{
						// GPS counts as a problem while acquiring or when no signal is available;
						// any other state clears the flag.
						menuInteraction.GpsProblem = gpsProvider.GpsState == GpsState.Acquiring || gpsProvider.GpsState == GpsState.SignalNotAvailable;
					}
				});
		}

		private void MenuInteractionMessageRequest(object sender, EventArgs e)
		{
			// Start the messages interaction
			StartInteraction(typeof(IMessageInteraction));
		}

		/// <summary>
		/// Does nothing while the communication service is not connected.
		/// </summary>
		private void MenuInteractionRefreshRequest(object sender, EventArgs e)
		{
			// Syncronize with server
			if (communication != null)
				communication.TriggerDataSynchronization();
		}

		private void MenuInteractionOptionsRequest(object sender, EventArgs e)
		{
			// Start the options interaction
			StartInteraction(typeof(IOptionsInteraction));
		}

		private void MenuInteractionChecklistsRequest(object sender, EventArgs e)
		{
			// Start the checklists interaction
			StartInteraction(typeof(IGeneralChecklistInteraction));
		}

		private void MenuInteractionTourRequest(object sender, EventArgs e)
		{
			StartInteraction(typeof(ITourInteraction));

		}



		/// <summary>
		/// Change the driving state message
		/// </summary>
		private void DrivingStateChangeMessageDrivingStateChangeSet(object sender, DrivingStateEventArgs e)
		{
			// if the global driving status is not avaliable do nothing
			if (drivingStatus == null)
				return;

			// The service is given UTC time. OnServiceConnect and DrivingStatusDrivingStateChanged
			// convert service timestamps to local time before showing them.
			drivingStatus.SetCurrentDrivingState(e.DrivingState, DateTime.UtcNow);
		}

		/// <summary>
		/// Driving status has been changed
		/// </summary>
		private void DrivingStatusDrivingStateChanged(object sender, DrivingStateEventArgs e)
		{
			// Like the other UI-thread callbacks, this one checks menuInteraction for null.
			RunOnUiThread(() =>
			{
				if (menuInteraction != null)
					menuInteraction.SetDrivingState(e.DrivingState, e.Timestamp.ToLocalTime());
			});
		}

		private void MenuInteractionApplicationQuitRequest(object sender, EventArgs e)
		{
			// Exit the application
			ApplicationQuit();
		}

		/// <summary>
		/// Does nothing without the log-on process. Otherwise it logs out completely and returns to
		/// the main interaction with false.
		/// </summary>
		private void MenuInteractionLogOffRequest(object sender, EventArgs e)
		{
			// if the log-on service is not available do nothing
			if (logonProcess == null)
				return;

			// Log out the user
			logonProcess.LogOut(LogOutType.CompletelyLogOut);

			// Change back to the main interaction
			ShowMainInteraction(false);
		}

		/// <summary>
		/// Same flow as the full log-off, but the log-out type is RemoveCompanyData.
		/// </summary>
		private void MenuInteractionCompanyLogOffRequest(object sender, EventArgs e)
		{
			// if the log-on service is not available do nothing
			if (logonProcess == null)
				return;

			// Log out the user
			logonProcess.LogOut(LogOutType.RemoveCompanyData);

			// Change back to the main interaction
			ShowMainInteraction(false);
		}
		#endregion
	}
}
