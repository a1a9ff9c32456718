/*
 * Connects the log-on view to the log-on process service. View requests (log on, company check,
 * back to company, exit) are forwarded to the bound IM4ALogOnProcess. Each LoginStateChanged from
 * that process becomes view updates on the UI thread. The request handlers call logOnProcess
 * without a null check, so they need the service to have connected through OnServiceConnect first.
 * On connect the state handler also runs once directly, so the view shows the current state
 * without waiting for an event.
 */
using System;
using System.Globalization;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.Mobile.Common.Business;
using LogOnResult = Pelbevio.InTouch.Contracts.LogOnResult;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	/// <summary>
	/// Logon presenter
	/// </summary>
	public class M4ALogOnPresenter : M4APresenter
	{
		#region Private Fields

		private readonly IM4ALogOnInteraction logonInteraction;

		/// <summary>
		/// Null until OnServiceConnect receives the bound service, and null again after
		/// OnServiceDisconnect.
		/// </summary>
		private IM4ALogOnProcess logOnProcess;
		#endregion

		#region Constructor / Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="M4ALogOnPresenter"/> class.
		/// </summary>
		public M4ALogOnPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
			: base(interaction, serviceProvider)
		{
			logonInteraction = interaction.GetSubInteraction<IM4ALogOnInteraction>();
			logonInteraction.ExitRequest += LogonInteractionExitRequest;
			// Log on with new credentials
			logonInteraction.LogOnRequest += LogonInteractionLogOnRequest;
			logonInteraction.CompanyCheckRequest += LogonInteractionCompanyCheckRequest;
			logonInteraction.BackToCompanyRequest += LogonInteractionBackToCompanyRequest;

			// The field is filled only when OnServiceConnect is later called with this service
			// type.
			BindService<IM4ALogOnProcess>();
		}
		#endregion

		#region Protected Methods


		/// <summary>
		/// Unbinds with the current reference, which is still null if the service never connected,
		/// then detaches all four view handlers.
		/// </summary>
		protected override void Dispose(bool dispose)
		{
			UnbindService<IM4ALogOnProcess>(logOnProcess);

			logonInteraction.ExitRequest -= LogonInteractionExitRequest;
			logonInteraction.LogOnRequest -= LogonInteractionLogOnRequest;
			logonInteraction.CompanyCheckRequest -= LogonInteractionCompanyCheckRequest;
			logonInteraction.BackToCompanyRequest -= LogonInteractionBackToCompanyRequest;
		}



		protected override void OnServiceConnect(Type serviceType, object service)
		{
			if (serviceType == typeof(IM4ALogOnProcess))
			{
				// The as-cast leaves the field null if the object is of another type; then nothing
				// is subscribed and no initial state is pushed.
				logOnProcess = service as IM4ALogOnProcess;
				if (logOnProcess != null)
				{
					logOnProcess.LoginStateChanged += ProceesLoginStateChanged;
					// The direct call with a null sender pushes the process's current state and
					// credentials into the view right away.
					ProceesLoginStateChanged(null, EventArgs.Empty);
				}
			}
		}

		protected override void OnServiceDisconnect(Type serviceType, object service)
		{
			if (serviceType == typeof(IM4ALogOnProcess))
			{
				// Detaches before clearing, so later state events no longer reach this presenter.
				logOnProcess.LoginStateChanged -= ProceesLoginStateChanged;
				logOnProcess = null;
			}
		}
		#endregion

		#region Private Methods


		private void LogonInteractionLogOnRequest(object sender, M4ALogOnEventArgs e)
		{
			// Request the login
			logOnProcess.LoginRequest(e.CompanyIdentification, e.CompanyCode, e.VehicleIdentification, e.DriverIdentification, e.VehicleCode, e.ForceLogin);
		}

		private void LogonInteractionCompanyCheckRequest(object sender, M4ALogOnEventArgs e)
		{
			// Company verification sends only the company identification and code, not the vehicle
			// or driver data.
			logOnProcess.CompanyVerificationRequest(e.CompanyIdentification, e.CompanyCode);
		}

		private void LogonInteractionBackToCompanyRequest(object sender, M4ALogOnEventArgs e)
		{
			// Request to back to company data
			logOnProcess.LogOut(LogOutType.BackToCompany);
		}
	

		private void LogonInteractionExitRequest(object sender, EventArgs e)
		{
			ApplicationQuit();
		}

		private void ProceesLoginStateChanged(object sender, EventArgs e)
		{
			// Error states are dropped here, so the view keeps its previous screen; the Error case
			// below is reached only if the state changes before the UI-thread callback runs.
			if (logOnProcess != null && logOnProcess.LoginState != LoginState.Error)
			{
				RunOnUiThread(() =>
				{
					Log.DebugFormat("ProceesLoginStateChanged {0}", logOnProcess.LoginState);

					// A value of -1 means not set and is shown as empty text. For example,
					// CompanyPin -1 gives "", and 4711 gives "4711", formatted with the invariant
					// culture.
					logonInteraction.SetLoginData(
						logOnProcess.CompanyIdentification == -1 ? string.Empty : logOnProcess.CompanyIdentification.ToString(CultureInfo.InvariantCulture),
						logOnProcess.CompanyPin == -1 ? string.Empty : logOnProcess.CompanyPin.ToString(CultureInfo.InvariantCulture),
						logOnProcess.VehicleIdentification,
						logOnProcess.DriverIdentification,
						logOnProcess.VehiclePin == -1 ? string.Empty : logOnProcess.VehiclePin.ToString(CultureInfo.InvariantCulture));

					// Company change is allowed when reassociation is on, while company
					// credentials are checked or log-on is allowed, or when no company is set
					// (-1).
					logonInteraction.CompanyChangeAllowed = logOnProcess.ReassociateCompany || logOnProcess.LoginState == LoginState.CheckCompanyCredentials || logOnProcess.LoginState == LoginState.LogOnAllowed || logOnProcess.CompanyIdentification == -1;


					// Starts as Success and may be replaced in the switch. The final value always
					// goes to ShowErrorState, including Success for states that set no error.
					var error = LogOnResult.Success;
					// Set the correct state
					switch (logOnProcess.LoginState)
					{
						case LoginState.CheckCompanyCredentials:
						case LoginState.CheckCredentials:
							// While in this states show a wait screen 
							logonInteraction.ShowSubinteraction(LoginSubInteraction.WaitForResult);
							break;
						case LoginState.LogOnAllowed:
							// Login is allowed, show a wait screen, since 
							// the next state will be WaitFinishWindow or
							// WaitGpsAcquired
							logonInteraction.ShowSubinteraction(LoginSubInteraction.WaitForResult);
							error = LogOnResult.LogOnAllowed;
							break;
						case LoginState.NoInternetData:
							// The internet connection could not be created
							logonInteraction.ShowSubinteraction(LoginSubInteraction.WaitForResult);
							error = LogOnResult.InternetConnectionMissing;
							break;
						case LoginState.CommunicationReady:
							logonInteraction.ShowSubinteraction(LoginSubInteraction.LoginForm);
							error = LogOnResult.InternetConnectionMissing;
							break;

						case LoginState.CheckPassword:
							logonInteraction.ShowSubinteraction(LoginSubInteraction.LoginForm);
							break;

						case LoginState.EnterNewPassword:
							// Enter new password
							logOnProcess.LoginRequest(logOnProcess.CompanyIdentification, logOnProcess.CompanyPin, logOnProcess.VehicleIdentification, logOnProcess.DriverIdentification, logOnProcess.VehiclePin, logOnProcess.ForceLogin);
							logonInteraction.ShowSubinteraction(LoginSubInteraction.VerificationForm);
							break;
						case LoginState.LogInFailed:
							logonInteraction.ShowSubinteraction(LoginSubInteraction.LoginForm);
							error = logOnProcess.LoginResult;
							break;
						// A refused company goes back to the company's form with the reason.
						case LoginState.CompanyNotVerified:
							logonInteraction.ShowSubinteraction(LoginSubInteraction.VerificationForm);
							error = logOnProcess.LoginResult;
							break;
						case LoginState.WaitForFinishWindow:
						case LoginState.WaitForFinishWindowGpsAcquired:
							// Change to the main interaction
							ShowMainInteraction(true);
							break;

						case LoginState.EnterEmail:
						case LoginState.EnterPin:
							// While in this states show the verification form
							logonInteraction.ShowSubinteraction(LoginSubInteraction.VerificationForm);
							break;

						case LoginState.VehicleNotOnTrip:
							logonInteraction.ShowSubinteraction(LoginSubInteraction.LoginForm);
							error = LogOnResult.CarloNoTrip;
							break;
						case LoginState.VehicleOnMultipleTrips:
							logonInteraction.ShowSubinteraction(LoginSubInteraction.LoginForm);
							error = LogOnResult.CarloMultipleTrips;
							break;
						case LoginState.Error:
							break;

						default:
							// An unhandled state is only logged; ShowErrorState still receives
							// Success afterwards.
							Log.ErrorFormat("ProceesLoginStateChanged unhandled state {0}", logOnProcess.LoginState);
							break;
					}

					logonInteraction.ShowErrorState(error);

				});
			}
		}
		#endregion
	}
}
