/*
 * Hosts the Xamarin.Forms application object. The constructor takes the injected services, sets up
 * Sharpnado tabs and shades, and shows a LoadingPage; InitApp must then be called to set up
 * utilities, culture and theme and to make the first navigation. The lifecycle overrides keep a
 * LoginStateChanged handler attached only while the app is in the foreground, pass start, sleep
 * and resume on to each IAppStateAwareTask, and start App Center on start. Navigation is driven by
 * LoginState: Navigate drops repeats through NeedsNavigation, then NavigateAsync maps the state to
 * a page on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Autofac;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.DataAccess.Communication;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Utilities.Platform;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.Contracts.Presentation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelbevio.InTouch.XForms.IoC;
using Sharpnado.Tabs;
using Sharpnado.Shades;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.XForms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : Application
	{
		private const string AppCenterAppSecret = "<appcenter-app-secret>";

		private readonly IMessageBus messageBus;
		/// <summary>
		/// Wraps the injected listener; its GetErrorAttachments is handed to Crashes in
		/// IntegrateAppCenter.
		/// </summary>
		private readonly PlatformCrashManagerListener crashManager;
		private readonly ILogOnProcess logOnProcess;
        private readonly IThemeUtils themeUtils;
		/// <summary>
		/// Started in the constructor, so the InitApp trace lines show the time elapsed since the
		/// App was built.
		/// </summary>
		private readonly Stopwatch stopwatch;
		private readonly INavigationService navigationService;
		/// <summary>
		/// Each task gets OnStart, OnSleep and OnResume in list order.
		/// </summary>
		private readonly IList<IAppStateAwareTask> stateAwareTasks;
        private readonly IGps gps;
        private readonly IThumbnailService thumbnailService;

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// The last state that Navigate acted on, passed to NeedsNavigation as the previous state.
		/// It starts as a value cast from -1 rather than a named state.
		/// </summary>
		private LoginState lastLoginState = (LoginState)(-1);

		public App(
			ILogOnProcess logonProcess, 
			INavigationService navigationService, 
            IThemeUtils themeUtils, 
			IList<IAppStateAwareTask> stateAwareTasks, 
			IMessageBus messageBus, 
			ICrashManagerListener crashManager, 
			IGps gps,
            IThumbnailService thumbnailService
        )
		{
			this.stopwatch = Stopwatch.StartNew();
			this.logOnProcess = logonProcess;
			this.navigationService = navigationService;
            this.themeUtils = themeUtils;
			this.stateAwareTasks = stateAwareTasks;
			this.messageBus = messageBus;
			this.crashManager = new PlatformCrashManagerListener(crashManager);
			this.gps = gps;
            this.thumbnailService = thumbnailService;

            InitializeComponent();

            Sharpnado.Tabs.Initializer.Initialize(false, false);
            Sharpnado.Shades.Initializer.Initialize(false, false);

			// Remains the visible page until InitApp's first navigation replaces it.
			this.MainPage = new LoadingPage();
		}

        public static void LogUnhandledException(Exception ex)
        {
            log.Error(ex);
        }

		/// <summary>
		/// The steps run in a fixed order: culture and theme are applied before the first page is
		/// chosen from the current LoginState.
		/// </summary>
		public void InitApp()
		{
			try
			{
				log.Trace($"++Initialize {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");
                log.Trace($"++Utils initialize {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");
                Pelbevio.InTouch.XForms.Utils.Utils.Init();
                log.Trace($"--Utils initialize {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");

                log.Trace($"++InitializeInternationalization {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");
				InitializeInternational();
				log.Trace($"--InitializeInternationalization {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");

				log.Trace($"++ApplySelectedTheme {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");
                ApplySelectedTheme(themeUtils);
				log.Trace($"--ApplySelectedTheme {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");

				log.Trace($"++Initial Navigate {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");
                this.Navigate(this.logOnProcess.LoginState);
				log.Trace($"--Initial Navigate {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");

				log.Trace($"--App initialize {SoloDependencyProvider.Scope?.Tag} {this.stopwatch.Elapsed}");

				// Reached only when every step succeeds, so after a failure the stopwatch keeps
				// running.
				this.stopwatch.Stop();
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, so a failed step leaves whatever page
				// was already shown.
				log.Error(ex);
			}
		}

		/// <summary>
		/// Because this is async void, App Center setup and the task OnStart calls run only after
		/// thumbnail cleanup completes, and an exception there escapes no caller.
		/// </summary>
		protected override async void OnStart()
		{
			// Handle when your app starts
			log.Debug("App stared");
			// Paired with the unsubscribe in OnSleep and the resubscribe in OnResume, so the
			// handler is attached once per foreground period.
			logOnProcess.LoginStateChanged += OnSessionExpired;

            LockableResource.ReleaseAll();

            // clean thumbnails
            await thumbnailService.CleanAsync();

            IntegrateAppCenter();
			foreach (var task in this.stateAwareTasks)
			{
				task.OnStart();
			}
		}

		protected override void OnSleep()
		{
			log.Debug("App sent to background");
			// While the app is in the background, login state changes do not trigger navigation;
			// OnResume checks the state instead.
			logOnProcess.LoginStateChanged -= OnSessionExpired;
			// Handle when your app sleeps
			this.messageBus.Send("ApplicationOnSleep");
			foreach (var task in this.stateAwareTasks)
			{
				task.OnSleep();
			}
		}

		protected override void OnResume()
		{
			log.Debug("App resumed");
			logOnProcess.LoginStateChanged += OnSessionExpired;
			// Any state other than LoggedIn at resume is routed through the same handler, so
			// Navigate decides whether a page change is needed.
			if (logOnProcess.LoginState != LoginState.LoggedIn)
			{
				log.Warn("It seems that the session has expired while the application was put to the background.");
				OnSessionExpired(logOnProcess, EventArgs.Empty);
			}

			foreach (var task in this.stateAwareTasks)
			{
				task.OnResume();
			}

			// Runs after every state-aware task has resumed.
			gps.Restart();
		}

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            log.Debug("uri=" + (uri?.AbsoluteUri ?? "(null)"));

            // A null uri stores nothing, but the base handler is still called.
            if (uri != null)
            {
                // Stored on the navigation service in internal form for later in-app navigation.
                this.navigationService.InAppNavigationUri = AppLinkUriBuilder.MakeInternal(uri);
            }

            base.OnAppLinkRequestReceived(uri);
        }

		/// <summary>
		/// Takes the culture from the platform ILocalize service and applies it to the string
		/// resources, to the current thread and as the default for new threads, then passes it back
		/// to the platform.
		/// </summary>
		private static void InitializeInternational()
		{
			var localize = DependencyService.Get<ILocalize>();

			var ci = localize.GetCurrentCultureInfo();
            if (ci == null)
            {
                // With no resolved culture, all cultures stay as they were and SetLocale is not
                // called.
                return;
            }

			log.Debug("The resolved CultureInfo is " + ci.DisplayName + " (" + ci.Name + ").");
			Strings.Culture = ci;

			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
			CultureInfo.DefaultThreadCurrentCulture = ci;
			CultureInfo.DefaultThreadCurrentUICulture = ci;

			localize.SetLocale(ci);
		}

        private static void ApplySelectedTheme(IThemeUtils themeUtilsInstance)
        {
            // The stored preference defaults to false, which means Light; true selects Dark.
            Theme theme = AppPreferences.Get("19FDB406-3E1F077D-78D6-420D-8210-F36895E65086", false) ? Theme.Dark : Theme.Light;

            themeUtilsInstance.ApplyTheme(theme);

            if (Application.Current.Resources.ContainsKey("Color.Accent"))
            {
                object value = Application.Current.Resources["Color.Accent"];

                // An accent defined per platform is first reduced to the Color for the running
                // platform.
                if (value is OnPlatform<Color>)
                {
                    value = PlatformUtility.GetValueForPlatform((OnPlatform<Color>)value, Device.RuntimePlatform);
                }

                if (value is Color colorValue)
                {
                    // Color.Accent is updated through its property setter found by reflection; if
                    // no setter is found, nothing is changed.
                    MethodInfo setter = typeof(Color).GetRuntimeProperty(nameof(Color.Accent))?.SetMethod;
                    setter?.Invoke(Color.Accent, new object[] { colorValue });
                }
            }
        }

		private void IntegrateAppCenter()
		{
            // The attachment hook is always set, even when App Center is not started.
            Crashes.GetErrorAttachments = crashManager.GetErrorAttachments;
            // A blank secret skips AppCenter.Start, so Analytics and Crashes are not started.
            if (!String.IsNullOrWhiteSpace(AppCenterAppSecret))
            {
                AppCenter.Start(AppCenterAppSecret, typeof(Analytics), typeof(Crashes));
            }
		}

		private void OnSessionExpired(object sender, EventArgs eventArgs)
		{
			this.Navigate(this.logOnProcess.LoginState);
		}

		private void Navigate(LoginState loginState)
		{
			// NeedsNavigation compares the last handled state with the new one; when it returns
			// false, lastLoginState is not updated either.
			if (!this.logOnProcess.NeedsNavigation(this.lastLoginState, loginState))
			{
				return;
			}

			this.lastLoginState = loginState;

			async Task Action()
			{
				log.Info($"{nameof(LoginState)}={loginState}, LogOnResult={this.logOnProcess.LoginResult}");
				await this.NavigateAsync(loginState);
			}

			// The returned task is not awaited, so Navigate returns before the page change
			// finishes on the main thread.
			DeviceEx.InvokeOnMainThreadAsync(Action);
		}

		private Task NavigateAsync(LoginState loginState)
		{
			switch (loginState)
			{
				// Server, configuration, blocking, vehicle and version errors all send the user
				// back to company login.
				case LoginState.ServerExceptionOccurred:
				case LoginState.ServerNotFound:
				case LoginState.InternalBackendError:
				case LoginState.ConfigurationError:
				case LoginState.ApplicationIsBlocked:
				case LoginState.VehicleLocked:
				case LoginState.VehicleIsNotReady:
				case LoginState.AppVersionMismatch:
                    return this.navigationService.CompanyLoginAsync();
                    
				// A verified company and a login in progress (with its result) are shown on the vehicle login page.
				case LoginState.CompanyVerified:
				case LoginState.LoginRequest:
				case LoginState.MercuryNameOrPasswordWasWrong:
				case LoginState.MercuryCompanyDoesntHaveLicense:
				case LoginState.FormatedData:
				case LoginState.Password_NotMatchingPolicy:
				case LoginState.Password_HasNotInitiallyBeenChanged:
				case LoginState.Password_OutOfLifeCycle:
				case LoginState.Password_MinLifeTimeNotReached:
				case LoginState.Password_WasChangedByAdmin:
                case LoginState.Password_NotChanged:
                    return this.navigationService.VehicleLoginAsync();

                case LoginState.LoggedIn:
                    return this.navigationService.MainMenuAsync();

				// An unknown state is logged as an error and handled like the error states, by
				// falling back to company login.
				default:
					log.Error($"The supplied login state is unhandled (LoginState:{loginState})!");
                    return this.navigationService.CompanyLoginAsync();
            }
		}
	}
}
