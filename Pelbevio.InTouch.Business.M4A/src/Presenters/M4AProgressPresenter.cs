using Pelbevio.Mobile.Common.Business;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.Presentation;
using System;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
    /// <summary> The progress presenter. </summary>
    public class M4AProgressPresenter : M4APresenter
    {
        /// <summary> The logon process. </summary>
        private IM4ALogOnProcess logOnProcess;

        /// <summary>
        /// Initializes a new instance of the <see cref="M4AProgressPresenter"/> class.
        /// </summary>
        /// <param name="interaction"> The interaction. </param>
        /// <param name="serviceProvider"> The service provider. </param>
        public M4AProgressPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
            : base(interaction, serviceProvider)
        {
            this.BindService<IM4ALogOnProcess>();
        }

        /// <summary> Dispose the object. </summary>
        /// <param name="disposing"> True if it's called from dispose, otherwise from destructor. </param>
        protected override void Dispose(bool disposing)
        {
            this.UnbindService(this.logOnProcess);
        }

        /// <summary> Export services we provide. </summary>
        /// <param name="serviceType"> Type requested. </param>
        /// <param name="service"> Actual instance, null means the interface is not provided. </param>
        protected override void OnServiceConnect(Type serviceType, object service)
        {
            if (serviceType == typeof(IM4ALogOnProcess))
            {
                // A null or wrongly typed instance leaves logOnProcess null, so no handler is
                // attached and no screen is shown.
                this.logOnProcess = service as IM4ALogOnProcess;
                if (this.logOnProcess != null)
                {
                    this.logOnProcess.LoginStateChanged += this.ProceesLoginStateChanged;
                    // Runs the handler once on connect so the main screen matches the login state
                    // the process already has.
                    this.ProceesLoginStateChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary> Get ride of services we provide. </summary>
        /// <param name="serviceType"> Type requested. </param>
        /// <param name="service"> Actual instance. </param>
        protected override void OnServiceDisconnect(Type serviceType, object service)
        {
            if (serviceType == typeof(IM4ALogOnProcess))
            {
                this.logOnProcess.LoginStateChanged -= ProceesLoginStateChanged;
                this.logOnProcess = null;
            }
        }


        /// <summary>
        /// Shows the main interaction depending on the login state of the process.
        /// </summary>
        /// <param name="sender"> Sender of the event. </param>
        /// <param name="e"> The arguments. </param>
        private void ProceesLoginStateChanged(object sender, EventArgs e)
        {
            // The field is checked separately here because the log line runs before the local copy
            // is taken.
            this.Log.DebugFormat("ProceesLoginStateChanged {0}", this.logOnProcess == null ? "null" : this.logOnProcess.LoginState.ToString());

            // A local copy is used so the state is read from the same instance even if a
            // disconnect clears the field.
            var proceesLoginState = this.logOnProcess;
            if (proceesLoginState != null)
            {
                switch (proceesLoginState.LoginState)
                {
                    case LoginState.Inactive:
                    case LoginState.Started:
                    case LoginState.DataRequestStarted:
                    case LoginState.DataRequestFailed:
                    case LoginState.ReadyForVehicleSelection:
                    case LoginState.VehicleSelecting:
                    case LoginState.VehicleSelectionFailed:
                    case LoginState.Successful:
                        this.ShowMainInteraction(false);
                        break;
                    case LoginState.SynchronizationStarted:
                    case LoginState.SynchronizationFailed:
                        this.ShowMainInteraction(false);
                        break;
                    case LoginState.AuthentificationFailed:
                    // Only the two authentication outcomes pass true, failure included; every
                    // other state, and any state not listed, passes false.
                    case LoginState.AuthenticationSuccessful:
                        this.ShowMainInteraction(true);
                        break;
                    case LoginState.NonExistingLogin:
                        this.ShowMainInteraction(false);
                        break;
                    case LoginState.ConnectionWithoutLocalData:
                    case LoginState.ConnectionFailedWithLocalData:
                        this.ShowMainInteraction(false);
                        break;
                    default:
                        // Unknown states are logged as errors but still show the main screen with
                        // false, so a new enum value never leaves the screen unchanged.
                        this.Log.ErrorFormat("ProceesLoginStateChanged unknown logon state {0}", this.logOnProcess.LoginState);
                        this.ShowMainInteraction(false);
                        break;
                }
            }
        }
    }
}
