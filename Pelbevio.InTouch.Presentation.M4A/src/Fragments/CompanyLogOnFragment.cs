/*
 * Shows the company log-on screen: it inflates a layout with company ID and PIN fields, log-on and
 * exit buttons and an error panel, and exposes the two field values and whether the ID field is
 * editable as properties. Clicks, and the Done key on the PIN keyboard, become the
 * CompanyVerificationRequest and ExitRequest events. These events carry no data, so a listener
 * reads CompanyId and CompanyPin back from the fragment. The properties and ShowErrorState touch
 * views assigned in OnCreateView, so they can only be used after the view has been created.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.Mobile.Forms.M4A;
using Android.Text;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    public class CompanyLogOnFragment : DetachableFragmentBase
    {
        /// <summary>
        /// Limit for both fields, used by the length filters and as the point at which focus jumps
        /// onward; a fifth character typed into either field is dropped by the filter.
        /// </summary>
        private const int MaxLength = 4;
        private Button logOnButton;
        private Button exitButton;
        private View errorMessagePanel;
        private TextView errorMessageText;
        private EditText companyId;
        private EditText companyCode;

        public event EventHandler CompanyVerificationRequest;

        public event EventHandler ExitRequest;

        public string CompanyId
        {
            get
            {
                return companyId.Text;
            }

            set
            {
                companyId.Text = value;
            }
        }

        /// <summary>
        /// Maps straight to the ID field's Enabled flag, so setting false locks the company ID
        /// while the PIN stays editable.
        /// </summary>
        public bool CompanyChangeAllowed
        {
            get
            {
                return companyId.Enabled;
            }

            set
            {
                companyId.Enabled = value;
            }
        }

        public string CompanyPin
        {
            get
            {
                return companyCode.Text;
            }

            set
            {
                companyCode.Text = value;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.CompanyLogOn, null);

            logOnButton = view.FindViewById<Button>(Resource.Id.CompanyLogOn_Logon);
            exitButton = view.FindViewById<Button>(Resource.Id.CompanyLogOn_Close);
            companyId = view.FindViewById<EditText>(Resource.Id.CompanyLogOn_companyID);
            companyCode = view.FindViewById<EditText>(Resource.Id.CompanyLogOn_companyPin);
            errorMessagePanel = view.FindViewById<View>(Resource.Id.CompanyLogOn_ErrorPanel);
            errorMessageText = view.FindViewById<TextView>(Resource.Id.CompanyLogOn_ErrorText);

            logOnButton.Click += NextClick;
            exitButton.Click += ExitClick;
            companyId.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(MaxLength) });
            companyId.AfterTextChanged += EditAfterTextChanged;
            companyCode.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(MaxLength) });
            companyCode.AfterTextChanged += EditAfterTextChanged;
            companyCode.EditorAction += CompanyCodeEditorAction;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.SetTitle(Resource.String.CompanyLogOn_Header);
        }

        /// <summary>
        /// Only CompanyInvalid and ConnectionError have a message. Any other result leaves the -1
        /// marker, which the &gt; 0 check turns into a hidden panel, so for example a successful
        /// result clears an earlier error.
        /// </summary>
        public void ShowErrorState(LogOnResult state)
        {
            int currentMessageRessource = -1;
            switch (state)
            {
                case LogOnResult.CompanyInvalid:
                    currentMessageRessource = Resource.String.CompanyLogOn_LoginErrorMessage;
                    break;
                case LogOnResult.ConnectionError:
                    currentMessageRessource = Resource.String.CompanyLogOn_ConnectionErrorMessage;
                    break;
            }

            if (currentMessageRessource > 0)
            {
                errorMessageText.SetText(currentMessageRessource);
                errorMessagePanel.Visibility = ViewStates.Visible;
            }
            else
            {
                errorMessagePanel.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shared by both fields. Once a field holds MaxLength characters, for example an ID of
        /// "1234", focus moves to the view found below it, if any. The log-on button is then
        /// enabled only while neither field is empty or whitespace.
        /// </summary>
        private void EditAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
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

            logOnButton.Enabled = !string.IsNullOrWhiteSpace(companyId.Text) && !string.IsNullOrWhiteSpace(companyCode.Text);
        }

        private void ExitClick(object sender, EventArgs e)
        {
            // Raised only when a listener is attached; otherwise the click does nothing.
            if (ExitRequest != null)
            {
                ExitRequest(this, EventArgs.Empty);
            }
        }

        private void NextClick(object sender, EventArgs e)
        {
            if (CompanyVerificationRequest != null)
            {
                CompanyVerificationRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Pressing Done on the PIN keyboard goes through NextClick, the same path as the log-on
        /// button.
        /// </summary>
        private void CompanyCodeEditorAction(object sender, Android.Widget.TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                NextClick(this, EventArgs.Empty);
            }
        }
    }
}
