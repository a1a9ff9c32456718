/*
 * Hosts a log-on flow in a single frame and swaps among company, driver and progress fragments
 * when the presenter calls ShowSubinteraction. The activity keeps its own copy of the company id
 * and pin, vehicle login and pin and driver login. SaveCurrentFragment refreshes that copy from
 * the visible fragment before each switch, request and state save, so the input survives fragment
 * replacement and activity recreation. Requests raised by the fragments become M4ALogOnEventArgs
 * built by parsing the numeric fields; if parsing fails, the error is logged and no event is
 * raised. The restored flag suppresses re-seeding after recreation, and the saved flag blocks
 * fragment transactions between OnSaveInstanceState and OnResume.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    [Activity(Label = "@string/Manifest_ApplicationLabel", WindowSoftInputMode = SoftInput.AdjustResize, ClearTaskOnLaunch = true, LaunchMode = LaunchMode.SingleTask, Name = "pelbevio.intouch.presentation.m4a.activities.LogOnFragmentActivity")]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(M4ALogOnPresenter))]
    public class LogOnFragmentActivity : ThemeSelectorBoundActivity, IM4ALogOnInteraction
    {
        /// <summary>
        /// Bundle keys for the state written in OnSaveInstanceState and read back in OnCreate.
        /// </summary>
        private const string ErrorInfoKey = "errorInfo";
        private const string CompanyIdKey = "companyId";
        private const string CompanyPinKey = "companyPin";
        private const string VehicleIdKey = "vehicleId";
        private const string VehiclePinKey = "vehiclePin";
        private const string DriverIdKey = "driverId";
        /// <summary>
        /// Activity-side copy of the user's input, refreshed by SaveCurrentFragment and used both
        /// for the event arguments and for seeding new fragments.
        /// </summary>
        private string companyId;
        private string companyPin;
        private LogOnResult errorState;
        private string vehiclePin;
        private string vehicleLogin;
        private string driverLogin;
        /// <summary>
        /// While set, SetLoginData ignores incoming data and new fragments are not seeded from the
        /// fields.
        /// </summary>
        private bool restored;
        /// <summary>
        /// True between OnSaveInstanceState and OnResume; SwitchToFragment commits no transaction
        /// in that window.
        /// </summary>
        private bool saved;

        public event EventHandler<M4ALogOnEventArgs> LogOnRequest;

        public event EventHandler<M4ALogOnEventArgs> CompanyCheckRequest;

        public event EventHandler<M4ALogOnEventArgs> BackToCompanyRequest;

        public event EventHandler ExitRequest;

        public bool CompanyChangeAllowed { get; set; }

        /// <summary>
        /// Ignores exactly one call after a restore and clears the flag, so later calls update the
        /// fields again.
        /// </summary>
        public void SetLoginData(string companyId, string companyPin, string vehicleLogin, string driverLogin, string vehiclePin)
        {
            if (restored)
            {
                restored = false;
                return;
            }
            this.companyId = companyId;
            this.companyPin = companyPin;
            this.vehicleLogin = vehicleLogin;
            this.driverLogin = driverLogin;
            this.vehiclePin = vehiclePin;
        }

        /// <summary>
        /// Values other than the three listed cases are ignored.
        /// </summary>
        public void ShowSubinteraction(LoginSubInteraction interaction)
        {
            switch (interaction)
            {
                case LoginSubInteraction.Company:
                    SwitchToCompanyFragment();
                    break;
                case LoginSubInteraction.Driver:
                    SwitchToDriverFragment();
                    break;
                case LoginSubInteraction.Progress:
                    SwitchToProgressFragment();
                    break;
            }
        }

        public void ShowErrorState(LogOnResult error)
        {
            var fragment = FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame);
            // Stored so that a fragment created later gets the same error when it is seeded in
            // SwitchToDriverFragment or SwitchToCompanyFragment.
            errorState = error;
            if (fragment is DriverLogOnFragment driverFragment)
            {
                driverFragment.ShowErrorState(error);
            }
            else if (fragment is CompanyLogOnFragment companyFragment)
            {
                companyFragment.ShowErrorState(error);
            }
        }

        /// <summary>
        /// base is not called: on the driver fragment, back asks to return to the company step; on
        /// the company fragment it exits; with the progress fragment or no fragment it does
        /// nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            var fragment = FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame);
            if (fragment is DriverLogOnFragment)
            {
                DriverFragmentBackRequest();
            }

            if (fragment is CompanyLogOnFragment)
            {
                FragmentExitRequest(this, EventArgs.Empty);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LogOnFragments);

            // After recreation the fragment manager brings back the previous fragment, but its
            // event subscriptions are gone, so they are attached again below.
            if (bundle != null)
            {
                restored = true;
                // Missing keys fall back to the current field values.
                errorState = (LogOnResult)bundle.GetInt(ErrorInfoKey, (int)errorState);
                companyId = bundle.GetString(CompanyIdKey, companyId);
                companyPin = bundle.GetString(CompanyPinKey, companyPin);
                driverLogin = bundle.GetString(DriverIdKey, driverLogin);
                vehicleLogin = bundle.GetString(VehicleIdKey, vehicleLogin);
                vehiclePin = bundle.GetString(VehiclePinKey, vehiclePin);
                // With restored true, this call only clears the flag and returns; the flag is set
                // again afterwards, so the next SetLoginData call from outside is the one that is
                // skipped.
                SetLoginData(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin);

                var fragment = FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame);
                if (fragment is DriverLogOnFragment loginFragment)
                {
                    loginFragment.LogOnRequest += FragmentDriverLoginRequest;
                    loginFragment.ForceLogOnRequest += FragmentDriverForceLoginRequest;
                    loginFragment.BackRequest += (s, e) => DriverFragmentBackRequest();
                }

                if (fragment is CompanyLogOnFragment companyVerificationFragment)
                {
                    companyVerificationFragment.CompanyVerificationRequest += (s, e) => CompanyVerificationRequest();
                    companyVerificationFragment.ExitRequest += FragmentExitRequest;
                }

                restored = true;
            }

            this.SetTitle(Resource.String.LogOn_Header);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            saved = true;
            Log.Debug("OnSaveInstanceState");
            // Captures the visible fragment's input before the fields are written into outState.
            SaveCurrentFragment();
            outState.PutString("WORKAROUND_FOR_BUG_19917_KEY", "WORKAROUND_FOR_BUG_19917_VALUE");
            base.OnSaveInstanceState(outState);
            // These keys are written after base, alongside the state the framework stores.
            outState.PutInt(ErrorInfoKey, (int)errorState);
            outState.PutString(CompanyIdKey, companyId);
            outState.PutString(CompanyPinKey, companyPin);
            outState.PutString(DriverIdKey, driverLogin);
            outState.PutString(VehicleIdKey, vehicleLogin);
            outState.PutString(VehiclePinKey, vehiclePin);
        }

		protected override void OnResume()
		{
			base.OnResume();
			// From here on, fragment transactions may be committed again.
			saved = false;
		}

		protected virtual void OnCompanyCheckRequest(object sender, M4ALogOnEventArgs e)
        {
            CompanyCheckRequest?.Invoke(sender, e);
        }

        protected virtual void OnBackToCompanyRequest(object sender, M4ALogOnEventArgs e)
        {
            BackToCompanyRequest?.Invoke(this, e);
        }

        private void CompanyVerificationRequest()
        {
            SaveCurrentFragment();
            if (CompanyCheckRequest != null)
            {
                // int.Parse throws on null, non-numeric or out-of-range text, for example a
                // companyId of "12a"; the exception is logged and no event is raised.
                try
                {
                    // A company check carries no vehicle or driver data, which is expressed by
                    // empty strings and a vehicle pin of -1.
                    var eventArg = new M4ALogOnEventArgs(int.Parse(companyId), int.Parse(companyPin), string.Empty, string.Empty, -1, false);
                    OnCompanyCheckRequest(this, eventArg);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        private void DriverFragmentBackRequest()
        {
            SaveCurrentFragment();
            if (BackToCompanyRequest != null)
            {
                try
                {
                    var eventArg = new M4ALogOnEventArgs(int.Parse(companyId), int.Parse(companyPin), string.Empty, string.Empty, -1, false);
                    OnBackToCompanyRequest(this, eventArg);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        private void FragmentDriverLoginRequest(object sender, EventArgs e)
        {
            OnLoginRequest(false);
        }

        private void FragmentDriverForceLoginRequest(object sender, EventArgs e)
        {
            OnLoginRequest(true);
        }

        private void OnLoginRequest(bool forceLogin)
        {
            // The fields are refreshed from the driver fragment first, so the arguments carry what
            // is on screen.
            SaveCurrentFragment();
            var handler = LogOnRequest;
            if (handler != null)
            {
                try
                {
                    // All three numeric fields must parse for the event to be raised; the vehicle
                    // and driver logins stay strings.
                    var eventArg = new M4ALogOnEventArgs(int.Parse(companyId), int.Parse(companyPin), vehicleLogin, driverLogin, int.Parse(vehiclePin), forceLogin);
                    handler.Invoke(this, eventArg);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

		private void SwitchToFragment(Fragment fragment, bool hideKeyboard)
		{
            Log.DebugFormat("SwitchToFragment {0} {1}", fragment.GetType(), hideKeyboard);

            SaveCurrentFragment();
			var oldFragment = FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame);

            // Running the pending transactions may change what the frame holds, so the current
            // fragment is looked up again when any ran.
            if (FragmentManager.ExecutePendingTransactions())
            {
                Log.DebugFormat("SwitchToFragment ExecutePendingTransactions current {0} ", oldFragment?.GetType());
                oldFragment = FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame);
            }

            Log.DebugFormat("SwitchToFragment current {0} {1}", oldFragment?.GetType(), saved);

            // Committing a fragment transaction after state has been saved throws on Android, so
            // in that window the switch is only logged.
            if (saved == false)
            {
                // The SwitchTo methods always pass a freshly created fragment, so this check
                // passes whenever it is reached from them.
                if (oldFragment == null || oldFragment != fragment)
                {
                    var transaction = FragmentManager.BeginTransaction();

                    if (oldFragment != null)
                    {
                        transaction.Remove(oldFragment);

                        // The keyboard is hidden only when an existing fragment is being replaced,
                        // using the frame's window token.
                        if (hideKeyboard)
                        {
                            var currentFocus = FindViewById(Resource.Id.LogOnFragmentFrame);
                            var imm = (InputMethodManager)GetSystemService(InputMethodService);
                            imm.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.None);
                        }
                    }

                    transaction.SetTransition(FragmentTransit.FragmentOpen);
                    // Removing and adding happen in one transaction, so the frame holds a single
                    // fragment after the commit.
                    transaction.Add(Resource.Id.LogOnFragmentFrame, fragment);
                    transaction.Commit();
                    return;
                }
            }

            Log.Debug("SwitchToFragment no changes");
		}

        /// <summary>
        /// Reads only the driver and company fragments; with the progress fragment the fields stay
        /// as they are.
        /// </summary>
        private void SaveCurrentFragment()
        {
            var fragment = FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame);
            if (fragment is DriverLogOnFragment driverFragment)
            {
                driverLogin = driverFragment.DriverLogin;
                vehicleLogin = driverFragment.VehicleLogin;
                vehiclePin = driverFragment.VehiclePin;
            }

            if (fragment is CompanyLogOnFragment companyFragment)
            {
                companyId = companyFragment.CompanyId;
                companyPin = companyFragment.CompanyPin;
            }
        }

        private void SwitchToProgressFragment()
        {
            var progressFragment = new LogOnProgressFragment();
            SwitchToFragment(progressFragment, true);
        }

        private void SwitchToDriverFragment()
        {
            var driverFragment = new DriverLogOnFragment();
            driverFragment.LogOnRequest += FragmentDriverLoginRequest;
            driverFragment.ForceLogOnRequest += FragmentDriverForceLoginRequest;
            driverFragment.BackRequest += (s, e) => DriverFragmentBackRequest();
            // RunAction hands the seeding to the fragment; while restored is set, no seeding is
            // attached.
            if (!restored)
            {
                driverFragment.RunAction(
                    () =>
                    {
                        driverFragment.VehicleLogin = vehicleLogin;
                        driverFragment.DriverLogin = driverLogin;
                        driverFragment.VehiclePin = vehiclePin;
                        driverFragment.ShowErrorState(errorState);
                    });
            }

            SwitchToFragment(driverFragment, false);
        }

        private void SwitchToCompanyFragment()
        {
            var companyFragment = new CompanyLogOnFragment();
            companyFragment.CompanyVerificationRequest += (s, e) => CompanyVerificationRequest();
            companyFragment.ExitRequest += FragmentExitRequest;
            if (!restored)
            {
                companyFragment.RunAction(
                    () =>
                    {
                        companyFragment.CompanyId = companyId;
                        companyFragment.CompanyPin = companyPin;
                        // The lambda reads CompanyChangeAllowed when the action runs, not when it
                        // was created.
                        companyFragment.CompanyChangeAllowed = CompanyChangeAllowed;
                        companyFragment.ShowErrorState(errorState);
                    });
            }

            SwitchToFragment(companyFragment, false);
        }

        private void FragmentExitRequest(object sender, EventArgs e)
        {
            // Raises ExitRequest with this activity as sender, then closes it.
            ExitRequest?.Invoke(this, EventArgs.Empty);
            Finish();
        }
    }
}
