/*
 * Holds app-wide user preferences in a single instance created on first access to the class. The
 * constructor loads theme, car mode, camera, navigation and autostart settings from a private
 * SharedPreferences file and reads the date and time formats from resources. Each settable
 * property writes through to that file with Commit only when its value changes. The theme
 * selection resolves to a style resource in CurrentTheme and a number in AlertTheme, following the
 * system night mode when set to Auto. After construction, each change of CurrentTheme sends a
 * local "ThemeChanged" broadcast.
 */
namespace Pelbevio.InTouch.Presentation.M4A
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.OS;
    using Android.Support.V4.Content;

    using Pelbevio.Mobile.Contracts;

    using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

    internal class PreferenceManager
    {
        #region Static Fields

        /// <summary>
        /// Created by the static initializer, so Application.Context must be ready before the class
        /// is first used.
        /// </summary>
        private static readonly PreferenceManager instance = new PreferenceManager();

        #endregion

        #region Constants

        /// <summary>
        /// Name of the preference file; each key below names one stored value in it.
        /// </summary>
        private const string PrivatePreferenceName = "PrivatePreferenceName";

        private const string ForceCarModeKey = "CarMode";

        private const string ThemeKey = "Theme";

        private const string NavigationKey = "DefaultNavigation";

        private const string UseSystemCameraKey = "UseSystemCamera";

        private const string ApplicationAutostartKey = "ApplicationAutostart";
        #endregion

        #region Fields

        private readonly UiModeManager uiModeManager;

        /// <summary>
        /// False while the constructor runs, which keeps CurrentTheme from broadcasting during the
        /// initial load.
        /// </summary>
        private readonly bool initialized;

        private bool forceCarMode;

        private ThemeSelector theme;
        
        /// <summary>
        /// Records that this class enabled car mode, so turning ForceCarMode off disables only a
        /// car mode it turned on.
        /// </summary>
        private bool carModeSet;

        /// <summary>
        /// Style resource id of the active theme; it stays zero until the constructor resolves it.
        /// </summary>
        private int currentTheme;

        private NavigationType defaultNavigation;
        
        private bool useSystemCamera;

        private bool applicationAutostart;
        #endregion

        #region Constructors

        /// <summary>
        /// Stored integers are cast straight to the enums, with 0 as the default when a key is
        /// missing.
        /// </summary>
        private PreferenceManager()
        {

            this.DateTimeFormat = Application.Context.GetString(Resource.String.Application_DateTimeFormat);
            this.TimeFormat = Application.Context.GetString(Resource.String.Application_TimeFormat);
            this.uiModeManager = (UiModeManager)Application.Context.GetSystemService(Context.UiModeService);

            var sharedPreferences = Application.Context.GetSharedPreferences(PrivatePreferenceName, FileCreationMode.Private);
            this.theme = (ThemeSelector)sharedPreferences.GetInt(ThemeKey, 0);
            this.forceCarMode = sharedPreferences.GetBoolean(ForceCarModeKey, false);
            this.useSystemCamera = sharedPreferences.GetBoolean(UseSystemCameraKey, false);
            this.applicationAutostart = sharedPreferences.GetBoolean(ApplicationAutostartKey, false);
            this.DefaultNavigation =
                (NavigationType)sharedPreferences.GetInt(NavigationKey, 0);

            // Assigning the loaded values back through the setters writes nothing, since the
            // values are unchanged, but it resolves CurrentTheme and AlertTheme and applies car
            // mode.
            this.ThemeSelection = this.theme;
            this.ForceCarMode = this.forceCarMode;

            // Set last, so theme broadcasts start only after loading is complete.
            this.initialized = true;
        }

        #endregion

        #region Properties

        public static PreferenceManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// A new value fires the "ThemeChanged" broadcast; an equal value is ignored.
        /// </summary>
        public int CurrentTheme
        {
            get
            {
                return this.currentTheme;
            }
            private set
            {
                if (this.currentTheme != value)
                {
                    this.currentTheme = value;

                    if (this.initialized)
                    {
                        LocalBroadcastManager.GetInstance(Application.Context).SendBroadcast(new Intent("ThemeChanged"));
                    }
                }
            }
        }

        public string DateTimeFormat { get; private set; }

        public string TimeFormat { get; private set; }

        /// <summary>
        /// Set together with CurrentTheme: 2 for the day style and 3 for the night style.
        /// </summary>
        public int AlertTheme { get; private set; }

        /// <summary>
        /// Turning it on calls EnableCarMode and sets carModeSet; turning it off calls
        /// DisableCarMode only if carModeSet is true. These calls run on every assignment, while
        /// the stored value is written only on change.
        /// </summary>
        public bool ForceCarMode
        {
            get
            {
                return this.forceCarMode;
            }
            set
            {
                if (value)
                {
                    if ((this.uiModeManager.CurrentModeType | UiMode.TypeCar) > 0)
                    {
                        this.uiModeManager.EnableCarMode(0);
                        this.carModeSet = true;
                    }
                }
                else
                {
                    if (this.carModeSet)
                    {
                        this.uiModeManager.DisableCarMode(0);
                        this.carModeSet = false;
                    }
                }

                if (this.forceCarMode != value)
                {
                    this.forceCarMode = value;

                    var sharedPreferences = Application.Context.GetSharedPreferences(
                        PrivatePreferenceName,
                        FileCreationMode.Private);

                    var editor = sharedPreferences.Edit();
                    editor.PutBoolean(ForceCarModeKey, value);
                    editor.Commit();
                }
            }
        }

        /// <summary>
        /// True only for an explicit Night selection; Auto while the system is in night mode still
        /// returns false.
        /// </summary>
        public bool IsDark
        {
            get
            {
                return this.theme == ThemeSelector.Night;
            }
        }

        /// <summary>
        /// Stored on change only, but the switch below runs on every assignment, so reassigning the
        /// same value resolves the theme again. For Auto, the field is already updated when
        /// OnConfigurationChanged reads it. Values outside the three cases leave CurrentTheme and
        /// AlertTheme unchanged.
        /// </summary>
        public ThemeSelector ThemeSelection
        {
            get
            {
                return this.theme;
            }
            set
            {
                if (this.theme != value)
                {
                    this.theme = value;

                    var sharedPreferences = Application.Context.GetSharedPreferences(
                        PrivatePreferenceName,
                        FileCreationMode.Private);

                    var editor = sharedPreferences.Edit();
                    editor.PutInt(ThemeKey, (int)value);
                    editor.Commit();
                }

                switch (value)
                {
                    case ThemeSelector.Day:
                        this.CurrentTheme = Resource.Style.LightThemeSelector;
                        this.AlertTheme = 2;
                        break;
                    case ThemeSelector.Night:
                        this.CurrentTheme = Resource.Style.DarkThemeSelector;
                        this.AlertTheme = 3;
                        break;
                    case ThemeSelector.Auto:
                        this.OnConfigurationChanged();
                        break;
                }
            }
        }

        /// <summary>
        /// Like the other settable properties, written to the preference file only when the value
        /// differs.
        /// </summary>
        public NavigationType DefaultNavigation
        {
            get
            {
                return this.defaultNavigation;
            }
            set
            {
                if (this.defaultNavigation != value)
                {
                    this.defaultNavigation = value;

                    var sharedPreferences = Application.Context.GetSharedPreferences(
                        PrivatePreferenceName,
                        FileCreationMode.Private);

                    var editor = sharedPreferences.Edit();
                    editor.PutInt(NavigationKey, (int)value);
                    editor.Commit();
                }
            }
        }
        
        public bool UseSystemCamera
        {
            get
            {
                return this.useSystemCamera;
            }
            set
            {
                if (this.useSystemCamera != value)
                {
                    this.useSystemCamera = value;

                    var sharedPreferences = Application.Context.GetSharedPreferences(
                        PrivatePreferenceName,
                        FileCreationMode.Private);

                    var editor = sharedPreferences.Edit();
                    editor.PutBoolean(UseSystemCameraKey, value);
                    editor.Commit();
                }
            }
        }

        public bool ApplicationAutostart
        {
            get
            {
                return this.applicationAutostart;
            }
            set
            {
                if (this.applicationAutostart != value)
                {
                    this.applicationAutostart = value;

                    var sharedPreferences = Application.Context.GetSharedPreferences(
                        PrivatePreferenceName,
                        FileCreationMode.Private);

                    var editor = sharedPreferences.Edit();
                    editor.PutBoolean(ApplicationAutostartKey, value);
                    editor.Commit();
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the grid menu for a logged-in user and the logon screen otherwise.
        /// </summary>
        public Type GetMainActivity(bool loggedin)
        {
            if (loggedin)
            {
                return typeof(Activities.GridMenuActivity);
            }
            
           return typeof(Activities.LogOnFragmentActivity);
        }

        /// <summary>
        /// Does nothing unless the selection is Auto. It then reads the night bits of the current
        /// configuration: a UiMode with NightYes picks the dark style and AlertTheme 3, and
        /// anything else picks the light style and 2. AlertTheme is set before CurrentTheme, so it
        /// is already updated when the change broadcast is sent.
        /// </summary>
        public void OnConfigurationChanged()
        {
            if (this.ThemeSelection == ThemeSelector.Auto)
            {
                bool isNightMode = (Application.Context.Resources.Configuration.UiMode
                                    & UiMode.NightMask) == UiMode.NightYes;

                if (isNightMode)
                {
                    this.AlertTheme = 3;
                    this.CurrentTheme = Pelbevio.InTouch.Presentation.Common.Resource.Style.DarkThemeSelector;
                }
                else
                {
                    this.AlertTheme = 2;
                    this.CurrentTheme = Pelbevio.InTouch.Presentation.Common.Resource.Style.LightThemeSelector;
                }
            }
        }

        #endregion
    }
}
