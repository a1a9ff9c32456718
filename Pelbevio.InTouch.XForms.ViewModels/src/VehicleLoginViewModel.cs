/*
 * Collects the vehicle, driver and pin values for a vehicle login and reacts to the login states
 * reported back. Showing the page and every login state change load the three fields from the
 * shared log-on storage. Running the command writes them back there, starts the login process and
 * then records a hash of the company, driver and vehicle combination in the app preferences.
 * Duplicate-login states and results raise a confirmation dialog, and accepting it runs the
 * command again with forced login. Only the logged-in-vehicle state navigates on, to the tours
 * list.
 */
using System;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Common;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using Utils = Pelbevio.InTouch.XForms.Utils;
    /// <summary>
    /// The data context-holding model for the vehicle login, also inheriting login funcionality.
    /// </summary>
    public class VehicleLoginViewModel : LoginViewModel, IVehicleLoginViewModel
    {
        #region Members

        private string driverLogin;

        private string vehicleLogin;

        private int vehiclePin;

        #endregion

        /// <summary>
        /// The command is created before the re-evaluation hooks are registered, because those
        /// hooks reference it.
        /// </summary>
        public VehicleLoginViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            VehicleLoginCommand = new Utils.Input.CustomCommand(ExecuteLoginVehicleCommandAsync, CanExecuteLoginVehicleCommand);

            // The login button follows the entered values and the running verification.
            foreach (var property in new[] { nameof(VehicleLogin), nameof(DriverLogin), nameof(VehiclePin), nameof(IsVerificationRunning) })
            {
                // ChangeCanExecute makes the command evaluate CanExecuteLoginVehicleCommand again
                // whenever one of these properties changes.
                PropertyChangedFunctions.Add(property, new System.Collections.Generic.List<Action> { VehicleLoginCommand.ChangeCanExecute });
            }
        }

        #region Properties
        /// <summary>
        /// The currently set vehicle login ID.
        /// </summary>
        public string VehicleLogin
        {
            get => vehicleLogin;
            set => SetValue(ref vehicleLogin, value);
        }

        /// <summary>
        /// The currently set driver login ID.
        /// </summary>
        public string DriverLogin
        {
            get => driverLogin;
            set => SetValue(ref driverLogin, value);
        }

        /// <summary>
        /// The currently set vehicle pin.
        /// </summary>
        public int VehiclePin
        {
            get => vehiclePin;
            set => SetValue(ref vehiclePin, value);
        }

        /// <summary>
        /// The command initiating the login process.
        /// </summary>
        public Utils.Interfaces.ICustomCommand VehicleLoginCommand { get; set; }
        #endregion

        /// <inheritdoc />
        public override void OnShow()
        {
            base.OnShow();

            // Clears any message left from an earlier attempt before the stored values are
            // reloaded.
            ErrorMessage = string.Empty;

            VehicleLogin = ViewModelContext.LogOnDataStorage.VehicleIdentification;
            DriverLogin = ViewModelContext.LogOnDataStorage.DriverIdentification;
            VehiclePin = ViewModelContext.LogOnDataStorage.VehiclePin;
        }

        /// <inheritdoc />
        protected override void OnLoginStateChanged(LoginState loginState)
        {
            switch (loginState)
            {
                case LoginState.LoggedInVehicle:
                    // The empty message clears the error, and the navigation to the tours list is
                    // handed to HandleChangedLoginState.
                    HandleChangedLoginState(string.Empty, () => ViewModelContext.NavigationService.ToursListAsync());
                    break;

                case LoginState.LoginError:
                    HandleChangedLoginState(AppResources.Properties.Strings.CompanyLogOn_ConnectionErrorMessage);
                    break;

                case LoginState.LoginDriverNotLoggedOut:
                    // The dialog is started on the main thread without being awaited, so the error
                    // message below is set before the user answers.
                    ShowOverrideDuplicateLoginCheckDialog();
                    HandleChangedLoginState(AppResources.Properties.Strings.LogOn_DuplicatedDriverLogin);
                    break;

                case LoginState.LoginVehicleNotLoggedOut:
                    ShowOverrideDuplicateLoginCheckDialog();
                    HandleChangedLoginState(AppResources.Properties.Strings.LogOn_DuplicatedVehicleLogin);
                    break;

                default:
                    string errorMessage;
                    // Any other state is resolved from the login process's last result. Wrong
                    // credentials or ids share one message, duplicates offer the force dialog,
                    // success clears the message, and unknown results count as connection errors.
                    switch (ViewModelContext.LogOnProcess.LoginResult)
                    {
                        case LogOnResult.InvalidCredentials:
                        case LogOnResult.InvalidDriverId:
                        case LogOnResult.InvalidVehicleId:
                            errorMessage = AppResources.Properties.Strings.CompanyLogOn_LoginErrorMessage;
                            break;

                        case LogOnResult.DuplicatedDriverId:
                            ShowOverrideDuplicateLoginCheckDialog();
                            errorMessage = AppResources.Properties.Strings.LogOn_DuplicatedDriverLogin;
                            break;

                        case LogOnResult.DuplicatedVehilceId:
                            ShowOverrideDuplicateLoginCheckDialog();
                            errorMessage = AppResources.Properties.Strings.LogOn_DuplicatedVehicleLogin;
                            break;

                        case LogOnResult.Success:
                            errorMessage = string.Empty;
                            break;

                        default:
                            errorMessage = AppResources.Properties.Strings.CompanyLogOn_ConnectionErrorMessage;
                            break;
                    }

                    HandleChangedLoginState(errorMessage);

                    break;
            }

            // Reloaded after every state, so the fields show what the log-on storage now holds.
            VehicleLogin = ViewModelContext.LogOnDataStorage.VehicleIdentification;
            DriverLogin = ViewModelContext.LogOnDataStorage.DriverIdentification;
            VehiclePin = ViewModelContext.LogOnDataStorage.VehiclePin;
        }

        private void MarkDriverVehicleLoginCombination()
        {
            // Joins the company, driver and vehicle ids with "%-%" separators, hashes the text
            // with SHA1 and hex-encodes it, so the same three ids always give the same value.
            var loginId = Extensions.SHA1($"{ViewModelContext.LogOnDataStorage.CompanyIdentification}%-%{DriverLogin}%-%{VehicleLogin}").ToHex();

            // The stored combination is replaced and the stored timestamp removed when the hash
            // differs from the stored one, or when the timestamp is missing (read as
            // DateTime.MinValue), at least a day older than DateTime.UtcNow, or on a different day
            // of the month from it.
            if (loginId != AppPreferences.Get("19FDB406-0A040F10-46E4-4483-84D3-F429CEC12F74", string.Empty) ||
                        (AppPreferences.Get("19FDB406-9DF3C8EF-F21B-4A26-97AD-7D3DD0DF3F51", DateTime.MinValue) <= DateTime.UtcNow.AddDays(-1) ||
                            (AppPreferences.Get("19FDB406-9DF3C8EF-F21B-4A26-97AD-7D3DD0DF3F51", DateTime.MinValue).Day != DateTime.UtcNow.Day)))
            {
                AppPreferences.Save("19FDB406-0A040F10-46E4-4483-84D3-F429CEC12F74", loginId);
                AppPreferences.Remove("19FDB406-9DF3C8EF-F21B-4A26-97AD-7D3DD0DF3F51");
            }
        }

        private void ShowOverrideDuplicateLoginCheckDialog()
        {
            DeviceEx.InvokeOnMainThreadAsync(async () =>
             {
                 if (await ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(AppResources.Properties.Strings.LogOn_DuplicateLoginDetected, AppResources.Properties.Strings.LogOn_DuplicateLoginForce))
                 {
                     // Passing true makes ExecuteLoginVehicleCommandAsync log in with forceLogin
                     // set.
                     VehicleLoginCommand?.Execute(true);
                 }
             });
        }

        private async System.Threading.Tasks.Task ExecuteLoginVehicleCommandAsync(object forceLogin)
        {
            // A command run without a parameter arrives as null and becomes false, so the cast to
            // bool below holds.
            forceLogin = forceLogin ?? false;

            Log.Debug($"{nameof(VehicleLogin)}='{VehicleLogin}', {nameof(DriverLogin)}='{DriverLogin}', {nameof(VehiclePin)}='***', {nameof(forceLogin)}='{forceLogin}'");
            // The entered values go into the shared storage before the login starts;
            // OnLoginStateChanged later reloads the fields from it.
            ViewModelContext.LogOnDataStorage.VehicleIdentification = VehicleLogin;
            ViewModelContext.LogOnDataStorage.DriverIdentification = DriverLogin;
            ViewModelContext.LogOnDataStorage.VehiclePin = VehiclePin;

            await ViewModelContext.LogOnProcess.LoginAsync(false, (bool)forceLogin, System.Threading.CancellationToken.None);

            // Runs once LoginAsync has completed, whatever state it reported.
            MarkDriverVehicleLoginCombination();
        }

        private bool CanExecuteLoginVehicleCommand()
        {
            // A pin of 0 or below, an empty id or a running verification keeps the command
            // disabled.
            return !IsVerificationRunning && !string.IsNullOrEmpty(VehicleLogin) && !string.IsNullOrEmpty(DriverLogin) && VehiclePin > 0;
        }
    }
}
