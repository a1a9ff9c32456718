using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.XForms.AppResources;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using System;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// The base login view model
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public abstract class LoginViewModel : ViewModelBase, ILoginViewModel
    {
        /// <summary>
        /// The error message.
        /// </summary>
        private string errorMessage = string.Empty;

        /// <summary>
        /// Indicates whether verification is running
        /// </summary>
        private bool isVerificationRunning = true;

        /// <summary>
        /// The is re associate company allowed.
        /// </summary>
        private bool isReAssociateCompanyAllowed = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        protected LoginViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            // This is null-tolerant, so binding without an element does nothing.
            this.FocusVisualElementCommand = new CustomCommand<VisualElement>(visualElement => visualElement?.Focus());
        }

        /// <see cref="ILoginViewModel.IsVerificationRunning" />
        public bool IsVerificationRunning
        {
            get => this.isVerificationRunning;
            internal set => this.SetValue(ref this.isVerificationRunning, value, nameof(this.IsVerificationRunning));
        }

        /// <summary>
        /// Gets a value indicating whether company can be re-associated.
        /// </summary>
        /// <value>
        /// <c>true</c> if company re-association is allowed; otherwise, <c>false</c>.
        /// </value>
        public bool IsReAssociateCompanyAllowed
        {
            get => this.isReAssociateCompanyAllowed;
            private set => this.SetValue(ref this.isReAssociateCompanyAllowed, value, nameof(this.IsReAssociateCompanyAllowed));
        }

        /// <summary>
        /// Gets the error message and sets the value
        /// </summary>
        public string ErrorMessage
        {
            get => this.errorMessage;
            protected set => this.SetValue(ref this.errorMessage, value, nameof(this.ErrorMessage));
        }

        /// <summary>
        /// Gets the focus visual element command.
        /// </summary>
        public ICustomCommand<VisualElement> FocusVisualElementCommand { get; }

        /// <summary>
        /// Called when view model is shown.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();

            // subscribe for login state changed.
            this.ViewModelContext.LogOnProcess.LoginStateChanged += this.OnPrivateLoginStateChanged;
            // Progress is refreshed right away because the state may have changed while this view
            // was hidden.
            this.UpdateLoginProgress();
        }

        /// <summary>
        /// Called when view model is hidden.
        /// </summary>
        public override void OnHide()
        {
            this.ViewModelContext.LogOnProcess.LoginStateChanged -= this.OnPrivateLoginStateChanged;
            base.OnHide();
        }

        /// <summary>
        /// Called when login state has been changed.
        /// </summary>
        /// <param name="loginState">State of the login.</param>
        protected abstract void OnLoginStateChanged(LoginState loginState);

        /// <summary>
        /// This sets the shown error, with null becoming empty, and queues the optional next step
        /// on the main thread without awaiting it.
        /// </summary>
        protected void HandleChangedLoginState(string message, Action nextStepAction = null)
        {
            Log.Debug($"{nameof(this.ErrorMessage)}='{message}', {nameof(this.IsVerificationRunning)}={this.IsVerificationRunning}, {nextStepAction?.ToString() ?? @"null"}");

            this.ErrorMessage = message ?? string.Empty;

            if (nextStepAction != null)
            {
                DeviceEx.InvokeOnMainThreadAsync(nextStepAction);
            }
            else
            {
                Log.Debug("No next step specified.");
            }
        }

        /// <summary>
        /// Called when login state has been changed.
        /// </summary>
        private void OnPrivateLoginStateChanged(object sender, EventArgs eventArgs)
        {
            var loginState = this.ViewModelContext.LogOnProcess.LoginState;

            Log.Debug($"{nameof(sender)}:{sender}, new {nameof(LoginState)}:{loginState}, LogOnResult:{this.ViewModelContext.LogOnProcess.LoginResult}.");

            this.UpdateLoginProgress();

            // The re-association flag is reread from storage on every state change.
            this.IsReAssociateCompanyAllowed = this.ViewModelContext.LogOnDataStorage.ReassociateCompany;

            switch (loginState)
            {
                case LoginState.CheckServerVersion:
                case LoginState.Reconnect:
                    // Entering a check or reconnect clears any earlier error message.
                    this.HandleChangedLoginState(string.Empty);
                    break;
                case LoginState.LoginCompanyFailed:
                    this.HandleChangedLoginState(Strings.CompanyLogOn_LoginErrorMessage);
                    break;
                case LoginState.Idle:
                case LoginState.Reconnected:
                    // Idle and Reconnected are ignored here and never reach the subclass handler.
                    break;
                default:
                    // Every other state, including failures other than company login, is left to
                    // the derived class.
                    this.OnLoginStateChanged(loginState);
                    break;
            }
        }

        private void UpdateLoginProgress()
        {
            var loginState = this.ViewModelContext.LogOnProcess.LoginState;
            // Only these four states count as running, so the initial true is overwritten on the
            // first show.
            this.IsVerificationRunning =
                loginState == LoginState.CheckServerVersion ||
                loginState == LoginState.StartUp ||
                loginState == LoginState.Reconnect ||
                loginState == LoginState.ErrorWhileSetTourStatus;
        }
    }
}
