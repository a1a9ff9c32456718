/*
 * Shows a settings screen with driver, vehicle, sync and last GPS details, and lets the user
 * toggle car mode and system camera use and pick a day, night or auto theme. OnCreate binds the
 * views and fills the controls from PreferenceManager.Instance. It then attaches change handlers
 * that write each user change straight back to those preferences. ShowInformation and
 * ShowGpsInformation are called through IOptionsInteraction to fill the labels, so they depend on
 * OnCreate having bound them first. Theme2Id and Id2Theme convert between ThemeSelector values and
 * radio button ids in both directions.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    [Activity(Label = "@string/Options_Label", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(M4AOptionsPresenter))]
    public class OptionsActivity : MenuActionBarActivity, IOptionsInteraction
    {
        private TextView labelDriver;
        private TextView labelLastGps;
        private TextView labelLastGpsLat;
        private TextView labelLastGpsLong;
        private TextView labelLastGsm;
        private TextView labelVehicle;
        private TextView labelVersion;
        private ToggleButton carModeButton;
        private ToggleButton cameraModeButton;
        private RadioGroup themeSelector;

        public bool KeyboardActivated { get; set; }

        /// <summary>
        /// HomeRequest as event concept is not supported here..
        /// </summary>
        public event EventHandler HomeRequest
        {
            // Adding a handler throws NotSupportedException, while removing one does nothing;
            // every event below follows the same pattern, so code holding this activity as
            // IOptionsInteraction must not subscribe to them.
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Sound up is not supported in the android..
        /// </summary>
        public event EventHandler SoundUp
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Sound down is not supported in the android..
        /// </summary>
        public event EventHandler SoundDown
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Brightness up is not supported in the android..
        /// </summary>
        public event EventHandler BrightnessUp
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Brightness down is not supported in the android..
        /// </summary>
        public event EventHandler BrightnessDown
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Keyboard activate is not supported...
        /// </summary>
        public event EventHandler<ValueEventArgs<bool>> ActivateKeyboard
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        protected override int ActivityMenuId
        {
            get
            {
                return Common.Resource.Id.Menu_Options;
            }
        }

        protected override bool HomeButtonAsUp
        {
            get
            {
                return false;
            }
        }

        public void Show()
        {
        }

        public void SoundLevel(int level)
        {
        }

        public void BrightnessLevel(int level)
        {
        }

        /// <summary>
        /// The handler is detached while the group is re-checked from the stored preference,
        /// because Check raises CheckedChange and would otherwise write the same theme back through
        /// ThemeSelectorCheckedChanged; it is reattached afterwards.
        /// </summary>
        public override void Recreate()
        {
            themeSelector.CheckedChange -= ThemeSelectorCheckedChanged;
            base.Recreate();
            themeSelector.Check(Theme2Id(PreferenceManager.Instance.ThemeSelection));
            themeSelector.CheckedChange += ThemeSelectorCheckedChanged;
        }

        public void ShowInformation(string driver, string vehicle, string version, DateTime syncTime)
        {
            labelDriver.Text = driver;
            labelVehicle.Text = vehicle;
            // The sync time is converted to local time, formatted with the DateTimeFormat
            // preference and shown in the GSM label.
            labelLastGsm.Text = syncTime.ToLocalTime().ToString(PreferenceManager.Instance.DateTimeFormat);
        }

        public void ShowGpsInformation(IGpsPosition position)
        {
            labelLastGps.Text = position.Time.ToLocalTime().ToString(PreferenceManager.Instance.DateTimeFormat);
            // Coordinates use the invariant culture so the decimal separator is always a dot, e.g.
            // 52.1 rather than 52,1 under a comma-decimal locale.
            labelLastGpsLat.Text = position.Latitude.ToString(CultureInfo.InvariantCulture);
            labelLastGpsLong.Text = position.Longitude.ToString(CultureInfo.InvariantCulture);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout must be set before any FindViewById call, otherwise every lookup below
            // returns null.
            this.SetContentView(Common.Resource.Layout.Options);

            labelDriver = FindViewById<TextView>(Common.Resource.Id.Options_labelDriver);
            labelLastGps = FindViewById<TextView>(Common.Resource.Id.Options_labelLastGps);
            labelLastGpsLat = FindViewById<TextView>(Common.Resource.Id.Options_labelLastGpsLat);
            labelLastGpsLong = FindViewById<TextView>(Common.Resource.Id.Options_labelLastGpsLong);
            labelLastGsm = FindViewById<TextView>(Common.Resource.Id.Options_labelLastGsm);
            labelVehicle = FindViewById<TextView>(Common.Resource.Id.Options_labelVehicle);
            labelVersion = FindViewById<TextView>(Common.Resource.Id.Options_labelVersion);

            themeSelector = FindViewById<RadioGroup>(Common.Resource.Id.Options_ThemeSelection);
            carModeButton = FindViewById<ToggleButton>(Common.Resource.Id.Options_ForceCarMode);
            cameraModeButton = FindViewById<ToggleButton>(Common.Resource.Id.Options_CameraMode);

            TextView privacyStatement = FindViewById<TextView>(Common.Resource.Id.Options_PrivacyStatementText);
            // The privacy statement view may be absent from the layout, so it is only turned into
            // a link when it is found.
            if (privacyStatement != null)
            {
                var link= GetString(Common.Resource.String.Options_PrivacyStatementUrl);
                var text = GetString(Common.Resource.String.Options_PrivacyStatement);

                // The two string resources become an HTML anchor, and LinkMovementMethod makes the
                // anchor tappable so that it opens the URL.
                privacyStatement.TextFormatted = Android.Text.Html.FromHtml($"<a href=\"{link}\">{text}</a>");
                privacyStatement.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

            }

            // Shows the package version as the name followed by the code in parentheses, e.g.
            // VersionName 2.4 and VersionCode 37 give "2.4 (37)".
            labelVersion.Text = $"{PackageManager.GetPackageInfo(PackageName, Android.Content.PM.PackageInfoFlags.Activities).VersionName} ({PackageManager.GetPackageInfo(PackageName, Android.Content.PM.PackageInfoFlags.Activities).VersionCode})";
            // Each toggle is set from its preference before its handler is attached, so this
            // initial assignment does not trigger a write-back; after that, every tap stores the
            // new state immediately.
            carModeButton.Checked = PreferenceManager.Instance.ForceCarMode;
            carModeButton.CheckedChange += (s, e) =>
            {
                PreferenceManager.Instance.ForceCarMode = carModeButton.Checked;
            };

            cameraModeButton.Checked = PreferenceManager.Instance.UseSystemCamera;
            cameraModeButton.CheckedChange += (s, e) =>
            {
                PreferenceManager.Instance.UseSystemCamera = cameraModeButton.Checked;
            };


            // The theme follows the same order: the stored theme is selected first, and only then
            // does the code listen for user changes.
            themeSelector.Check(Theme2Id(PreferenceManager.Instance.ThemeSelection));
            themeSelector.CheckedChange += ThemeSelectorCheckedChanged;
        }

        private void ThemeSelectorCheckedChanged(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // Stores the theme that the now-checked radio button maps to.
            PreferenceManager.Instance.ThemeSelection = Id2Theme(themeSelector.CheckedRadioButtonId);
        }

        private ThemeSelector Id2Theme(int checkedRadioButtonId)
        {
            // Maps a radio button id to its theme; any id that matches none of the three buttons,
            // such as -1 when the group has no selection, falls back to Day.
            if (checkedRadioButtonId == Common.Resource.Id.Options_Day)
            {
                return ThemeSelector.Day;
            }

            if (checkedRadioButtonId == Common.Resource.Id.Options_Night)
            {
                return ThemeSelector.Night;
            }

            if (checkedRadioButtonId == Common.Resource.Id.Options_Auto)
            {
                return ThemeSelector.Auto;
            }

            return ThemeSelector.Day;
        }

        private int Theme2Id(ThemeSelector currentTheme)
        {
            // Reverse of Id2Theme; a ThemeSelector value other than Day, Night or Auto yields 0
            // instead of a button id.
            switch (currentTheme)
            {
                case ThemeSelector.Day:
                    return Common.Resource.Id.Options_Day;
                case ThemeSelector.Night:
                    return Common.Resource.Id.Options_Night;
                case ThemeSelector.Auto:
                    return Common.Resource.Id.Options_Auto;
                default:
                    return 0;
            }
        }
    }
}
