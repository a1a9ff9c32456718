/*
 * Shows the driver log-on screen with vehicle login, driver login and vehicle PIN fields, and
 * turns user actions into the LogOnRequest, ForceLogOnRequest and BackRequest events; a listener
 * reads the entered values back through the three properties. The log-on button is enabled only
 * while all three fields hold non-blank text, and a full PIN moves focus onward. After an attempt,
 * ShowErrorState shows the message for the result. For duplicate logins it also asks whether to
 * force the log-on and raises ForceLogOnRequest on Yes. The inflated view is cached, so the fields
 * and their handlers are set up once per fragment instance.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Text;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;

    using Pelbevio.InTouch.Contracts;
    using Pelbevio.InTouch.Presentation.Common;
    using Pelbevio.Mobile.Forms.M4A;

    using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

    public class DriverLogOnFragment : DetachableFragmentBase
    {
        /// <summary>
        /// PIN length. The PIN filter and the auto-advance threshold both use it, while the two
        /// login fields have their own larger caps and no auto-advance.
        /// </summary>
        private const int MaxLength = 4;
        private const int VehicleLoginMaxLength = 50;
        private const int DriverLoginMaxLength = 30;
        private Button logOnButton;
        private Button backButton;
        private EditText vehicleLogin;
        private EditText driverLogin;
        private EditText vehiclePin;
        private View errorMessagePanel;
        private TextView errorMessageText;
        /// <summary>
        /// Cached root view. OnCreateView returns it on later calls instead of inflating again, so
        /// typed values survive a view rebuild and handlers are not attached twice.
        /// </summary>
        private View fragmentView;

        public event EventHandler LogOnRequest;

        public event EventHandler ForceLogOnRequest;

        public event EventHandler BackRequest;

        public string VehicleLogin
        {
            get
            {
                return this.vehicleLogin.Text;
            }

            set
            {
                this.vehicleLogin.Text = value;
            }
        }

        public string DriverLogin
        {
            get
            {
                return this.driverLogin.Text;
            }

            set
            {
                this.driverLogin.Text = value;
            }
        }

        public string VehiclePin
        {
            get
            {
                return this.vehiclePin.Text;
            }

            set
            {
                this.vehiclePin.Text = value;
            }
        }

        /// <summary>
        /// Success and any unlisted result leave -1, which the &gt; 0 check turns into a hidden
        /// panel. DuplicateDriverLogin and DuplicateVehicleLogin show their inline message and also
        /// the force dialog below.
        /// </summary>
        public void ShowErrorState(LogOnResult state)
        {
            int currentMessageRessource = -1;
            switch (state)
            {
                case LogOnResult.Success:
                    currentMessageRessource = -1;
                    break;
                case LogOnResult.IncorrectVehicleLogin:
                    currentMessageRessource = Resource.String.LogOn_LoginErrorIncorrectVehicleLogin;
                    break;
                case LogOnResult.UnknownVehicle:
                    currentMessageRessource = Resource.String.LogOn_LoginErrorUnknownVehicle;
                    break;
                case LogOnResult.UnknownDriver:
                    currentMessageRessource = Resource.String.LogOn_LoginErrorUnknownDriver;
                    break;
                case LogOnResult.ConnectionError:
                    currentMessageRessource = Resource.String.LogOn_ConnectionErrorMessage;
                    break;
                case LogOnResult.DuplicateDriverLogin:
                    currentMessageRessource = Resource.String.LogOn_DuplicatedDriverLogin;
                    break;
                case LogOnResult.DuplicateVehicleLogin:
                    currentMessageRessource = Resource.String.LogOn_DuplicatedVehicleLogin;
                    break;
            }

            if (currentMessageRessource > 0)
            {
                this.errorMessageText.SetText(currentMessageRessource);
                this.errorMessagePanel.Visibility = ViewStates.Visible;
            }
            else
            {
                this.errorMessagePanel.Visibility = ViewStates.Gone;
            }

            // The dialog is cancelable. Cancelling it or pressing No raises no event, so the
            // screen keeps showing the error message.
            if (state == LogOnResult.DuplicateDriverLogin || state == LogOnResult.DuplicateVehicleLogin)
            {
                new AlertDialog.Builder(this.Activity, PreferenceManager.Instance.AlertTheme)
                    .SetTitle(Resource.String.LogOn_DuplicateLoginDetected)
                    .SetMessage(Resource.String.LogOn_DuplicateLoginForce)
                    .SetCancelable(true)
                    .SetPositiveButton(Resource.String.Dialog_Yes, this.ForceLoginYes)
                    .SetNegativeButton(Resource.String.Dialog_No, this.ForceLoginNo)
                    .Show();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (this.fragmentView == null)
            {
                View view = inflater.Inflate(Resource.Layout.LogOnUiFragment, null);

                this.logOnButton = view.FindViewById<Button>(Resource.Id.LogOn_logon);
                this.backButton = view.FindViewById<Button>(Resource.Id.LogOn_back);
                this.vehicleLogin = view.FindViewById<EditText>(Resource.Id.LogOn_VehicleLogin);
                this.driverLogin = view.FindViewById<EditText>(Resource.Id.LogOn_DriverLogin);
                this.vehiclePin = view.FindViewById<EditText>(Resource.Id.LogOn_VehiclePin);
                this.errorMessagePanel = view.FindViewById<View>(Resource.Id.LogOn_ErrorPanel);
                this.errorMessageText = view.FindViewById<TextView>(Resource.Id.LogOn_ErrorText);

                this.vehicleLogin.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(VehicleLoginMaxLength) });
                this.vehicleLogin.AfterTextChanged += this.EditAfterTextChanged;

                this.driverLogin.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(DriverLoginMaxLength) });
                this.driverLogin.AfterTextChanged += this.EditAfterTextChanged;

                this.vehiclePin.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(MaxLength) });
                this.vehiclePin.AfterTextChanged += this.EditPinAfterTextChanged;

                this.logOnButton.Click += this.LogonClick;
                this.backButton.Click += this.BackClick;
                this.vehiclePin.EditorAction += this.VehiclePinEditorAction;

                this.fragmentView = view;
            }

            return this.fragmentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            this.Activity.SetTitle(Resource.String.LogOn_Header);
        }

        /// <summary>
        /// Runs for the two login fields and, through EditPinAfterTextChanged, for the PIN, so
        /// every edit recomputes the button state from all three fields. Example: a driver field
        /// holding only "  " counts as blank and keeps the button disabled.
        /// </summary>
        private void EditAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            this.logOnButton.Enabled = !string.IsNullOrWhiteSpace(this.vehicleLogin.Text) &&
                                        !string.IsNullOrWhiteSpace(this.driverLogin.Text) &&
                                        !string.IsNullOrWhiteSpace(this.vehiclePin.Text);
        }

        /// <summary>
        /// Only the PIN field auto-advances. At four characters, focus moves to the view below it,
        /// if there is one, and then the button state is refreshed.
        /// </summary>
        private void EditPinAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            EditText editedView = sender as EditText;
            if (editedView != null && editedView.Text.Length >= MaxLength)
            {
                // Jump to next field -> move focus to next field
                View focusedView = editedView.FocusSearch(FocusSearchDirection.Down);
                if (focusedView != null)
                {
                    focusedView.RequestFocus();
                }
            }

            this.EditAfterTextChanged(sender, e);
        }

        private void BackClick(object sender, EventArgs e)
        {
            this.BackRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The error panel is hidden only when a listener will handle the request, so a stale
        /// message goes away as a new attempt starts. The click's own event args are passed on to
        /// the listener.
        /// </summary>
        private void LogonClick(object sender, EventArgs e)
        {
            if (this.LogOnRequest != null)
            {
                this.errorMessagePanel.Visibility = ViewStates.Gone;
                this.LogOnRequest(this, e);
            }
        }

        /// <summary>
        /// Done on the PIN keyboard takes the same path as the log-on button.
        /// </summary>
        private void VehiclePinEditorAction(object sender, Android.Widget.TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                this.LogonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Passes the dialog's click args through as the event args; the No handler below is empty.
        /// </summary>
        private void ForceLoginYes(object sender, DialogClickEventArgs e)
        {
            this.ForceLogOnRequest?.Invoke(this, e);
        }

        private void ForceLoginNo(object sender, DialogClickEventArgs e)
        {
        }
    }
}
