using System;
using System.Collections.Generic;
using Pelbevio.InTouch.XForms.Utils.Input;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.Contracts.Presentation;
using System.Threading;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Shows the login page where the company login and password can be entered
    /// Logs on the InTouch service with that login
    /// </summary>
    public class CompanyLoginViewModel : LoginViewModel, ICompanyLoginViewModel
    {
        /// <summary>
        /// Field for <see cref="CompanyLogin"/>
        /// </summary>
        private int companyLogin;

        /// <summary>
        /// Field for <see cref="CompanyPin"/>
        /// </summary>
        private int companyPin;

        public CompanyLoginViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.CompanyLoginCommand = new CustomCommand(this.ExecuteCompanyLoginCommandAsync, this.CanExecuteCompanyLoginCommand);

            // The login button follows the entered values and the running verification.
            foreach (var property in new[] { nameof(this.CompanyLogin), nameof(this.CompanyPin), nameof(this.IsVerificationRunning) })
            {
                this.PropertyChangedFunctions.Add(property, new List<Action> { this.CompanyLoginCommand.ChangeCanExecute });
            }
        }

        /// <summary>
        /// Gets or sets CompanyLogin - the company login
        /// </summary>
        public int CompanyLogin
        {
            get => this.companyLogin;
            set => this.SetValue(ref this.companyLogin, value, nameof(this.CompanyLogin));
        }

        /// <summary>
        /// Gets or sets CompanyPin - the company PIN
        /// </summary>
        public int CompanyPin
        {
            get => this.companyPin;
            set => this.SetValue(ref this.companyPin, value, nameof(this.CompanyPin));
        }

        /// <summary>
        /// Gets or sets CompanyLoginCommand
        /// </summary>
        public ICustomCommand CompanyLoginCommand { get; set; }

        /// <inheritdoc />
        public override void OnShow()
        {
            base.OnShow();
            // Reloads the stored company number and PIN so a return to this page shows the last
            // values sent, not values typed but never submitted.
            this.CompanyLogin = this.ViewModelContext.LogOnDataStorage.CompanyIdentification;
            this.CompanyPin = this.ViewModelContext.LogOnDataStorage.CompanyPin;

            // Clear error message
            this.ErrorMessage = string.Empty;
        }

        /// <inheritdoc />
        protected override void OnLoginStateChanged(LoginState loginState)
        {
            switch (loginState)
            {
                case LoginState.CompanyVerified:
                    // Only a verified company moves on to the vehicle login; the other states stay
                    // on this page and set the error text.
                    this.HandleChangedLoginState(
                        string.Empty,
                        () => this.ViewModelContext.NavigationService.VehicleLoginAsync());

                    break;

                case LoginState.CompanyAborted:
                    this.HandleChangedLoginState(string.Empty);
                    break;

                case LoginState.CompanyLoginOrPasswordError:
                    this.HandleChangedLoginState(Strings.CompanyLogOn_LoginErrorMessage);
                    break;

                case LoginState.CompanyServerFailure:
                    this.HandleChangedLoginState(Strings.CompanyLogOn_ConnectionErrorMessage);
                    break;

                // Any other state falls back to the result of the last logon process, so an
                // unlisted state still clears or shows an error instead of leaving the page
                // unchanged.
                default:
                    var companyLoginResult = this.ViewModelContext.LogOnProcess.LoginResult;

                    switch (companyLoginResult)
                    {
                        case LogOnResult.Success:
                            this.HandleChangedLoginState(string.Empty);
                            break;

                        case LogOnResult.WrongLoginOrPassword:
                            this.HandleChangedLoginState(Strings.CompanyLogOn_LoginErrorMessage);
                            break;

                        // Every result other than success and wrong credentials is shown as a
                        // connection error.
                        default:
                            this.HandleChangedLoginState(Strings.CompanyLogOn_ConnectionErrorMessage);
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Executes the company login command
        /// </summary>
        /// <returns>
        /// A task.
        /// </returns>
        private async Task ExecuteCompanyLoginCommandAsync()
        {
            // The PIN is masked in the log; only the company number is written in clear.
            Log.Debug($"{nameof(this.companyLogin)}='{this.companyLogin}', {nameof(this.companyPin)}='***'");
            // The values must be stored before verification starts, since the verification call
            // takes no arguments and works from the stored data.
            this.ViewModelContext.LogOnDataStorage.CompanyIdentification = this.companyLogin;
            this.ViewModelContext.LogOnDataStorage.CompanyPin = this.companyPin;

            await this.ViewModelContext.LogOnProcess.CompanyVerificationAsync(CancellationToken.None);
        }

        /// <summary>
        /// Determines whether the company login command can be executed.
        /// </summary>
        /// <returns>True if login and PIN are entered and no verification is running.</returns>
        private bool CanExecuteCompanyLoginCommand()
        {
            // Zero is the unset value of both fields, so a login or PIN of zero or below keeps the
            // command disabled.
            return !this.IsVerificationRunning && this.CompanyLogin > 0 && this.CompanyPin > 0;
        }
    }
}
