/*
 * Hosts the Xamarin.Forms app on Android: OnCreate sets up the platform helpers, the dependency
 * container and a UI lifetime scope, then loads the App resolved from that scope. It also binds
 * and starts InTouchService, and the service-connected callback finishes initialization and shows
 * offline or GPS alerts. OnStart and OnResume both wait for the same dependency start task and
 * then run any pending remote login. Callers get activity results through a single stored
 * callback, and process-wide exception hooks are held from OnCreate until OnDestroy.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.Content;
using Autofac;
using FFImageLoading;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Svg.Forms;
using PanCardView.Droid;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Droid.Dependencies;
using Pelbevio.InTouch.XForms.Droid.Themes;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Plugin.CurrentActivity;
using ZXing.Net.Mobile.Forms.Android;

namespace Pelbevio.InTouch.XForms.Droid.Platform
{
  /// <summary>
  /// The configuration changes listed here are handled in OnConfigurationChanged instead of
  /// recreating the activity. SingleTask reuses the running instance for links that use the custom
  /// scheme or the verified https path.
  /// </summary>
  [Activity(Label = "@string/application_label", Theme = "@style/MainTheme",
    LaunchMode = LaunchMode.SingleTask, MainLauncher = false,
    ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.UiMode | ConfigChanges.Locale,
    Exported = false)]
  [IntentFilter(new[] { Intent.ActionView }, Categories = new[]
  {
    Intent.CategoryDefault, Intent.CategoryOpenable, Intent.CategoryBrowsable
      }, DataScheme = "intouch")]
  [IntentFilter(new[] { Intent.ActionView }, Categories = new[]
  {
    Intent.CategoryDefault, Intent.CategoryBrowsable
      }, AutoVerify = true, DataScheme = "https", DataHost = "www.fleet-portal.example", DataPathPrefix = "/app")]
  internal sealed class MainActivity : FormsAppCompatActivity, IServiceConnection
  {
    // UI lifetime scope created once in OnCreate and disposed in OnDestroy. Setting it back to
    // null lets a later OnCreate build a new one.
    private ILifetimeScope? currentScope;
    // Holds only one pending result handler, so a second StartActivity call before a result
    // arrives replaces the first.
    private Action<int, Result, Intent>? resultCallback;
    // Set in OnStart so OnResume can wait for the same dependency start.
    private Task? dependencyStart;
    // Stops overlapping remote logins, since OnStart and OnResume can both reach RemoteLoginAsync
    // during the same start.
    private bool remoteLoginRunning;
    private static readonly ILog log = LogManager.GetLogger(typeof(MainActivity));

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
    {
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public override void OnConfigurationChanged(Configuration newConfig)
    {
      base.OnConfigurationChanged(newConfig);

      // Only notifies the listener when the resolved service is the concrete Android
      // DeviceOrientation type.
      if (currentScope.Resolve<IDeviceOrientation>() is Dependencies.DeviceOrientation s)
        s.OrientationHasChanged();
    }

    public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
    {
      // Under memory pressure, drops the cached image bitmaps and then forces a full blocking
      // collection.
      ImageService.Instance.InvalidateMemoryCache();
      GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
      base.OnTrimMemory(level);
    }

    public void OnServiceConnected(ComponentName? name, IBinder? service)
    {
      log.Debug($"OnServiceConnected name {name}");
      // Binding is asynchronous, so initialization finishes here, after OnCreate has already
      // created currentScope.
      InitApp();
    }

    public void OnServiceDisconnected(ComponentName? name)
    {
      log.Debug($"OnServiceDisconnected name {name}");
    }

    public void StartActivity(Intent intent, Action<int, Result, Intent> resultCallbackMethod)
    {
      resultCallback = resultCallbackMethod;
      // Uses request code 0 for every request; OnActivityResult passes that code to the stored
      // callback.
      StartActivityForResult(intent, 0);
    }

    protected override async void OnStart()
    {
      base.OnStart();

      SupportActionBar?.Hide();

      // Keeps the task so OnResume, which runs right after OnStart, waits for the same start
      // instead of starting it again.
      dependencyStart = SoloDependencyProvider.Start();
      await dependencyStart;

      if (RemoteLoginData.RemoteLogin)
      {
        await RemoteLoginAsync();
      }
    }

    protected override async void OnResume()
    {
      base.OnResume();

      SupportActionBar?.Hide();

      // Is null only if OnResume runs before OnStart has assigned the task.
      if (dependencyStart != null)
        await dependencyStart;

      if (RemoteLoginData.RemoteLogin)
      {
        await RemoteLoginAsync();
      }
    }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
      // Setup before base.OnCreate: the layout resources and the theme must be in place before the
      // base activity builds its views.
      SupportActionBar?.Hide();

      // async await needs the current activity in the async task to react appropriate from the callback
      CrossCurrentActivity.Current.Init(this, savedInstanceState);

      // init Xamarin essentials
      Xamarin.Essentials.Platform.Init(this, savedInstanceState);

      SoloDependencyProvider.Init(AndroidConstants.MainModule, AndroidConstants.XFormModule);
      log.Debug($"OnCreate bundle {savedInstanceState}");

      TabLayoutResource = Pelbevio.InTouch.XForms.Droid.Resource.Layout.Tabbar;
      ToolbarResource = Pelbevio.InTouch.XForms.Droid.Resource.Layout.Toolbar;

      // AboveClient ranks the service above this client. Starting the service as well keeps it
      // running after the activity unbinds in OnDestroy.
      BindService(new Intent(this, typeof(InTouchService)), this, Bind.AboveClient);
      Intent serviceIntent = new("Start", null, Android.App.Application.Context, typeof(InTouchService));
      Android.App.Application.Context.StartService(serviceIntent);
      ThemeUtils.ApplyTheme();

      base.OnCreate(savedInstanceState);

      AndroidEnvironment.UnhandledExceptionRaiser += OnUnhandledExceptionRaised;
      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
      System.Threading.Tasks.TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

      // Forms must be initialized before ConfigureInsets and LoadApplication use the Forms
      // platform.
      Forms.Init(this, savedInstanceState);

      ConfigureInsets();

      log.Debug($"InitApp currentScope {currentScope?.Tag}");
      // Guards against loading a second App while a scope from an earlier OnCreate is still alive.
      if (currentScope == null)
      {
        currentScope = SoloDependencyProvider.BeginUiScope();
        log.Trace($"++InitApp Load application {currentScope?.Tag}");
        LoadApplication(currentScope?.Resolve<App>());
        log.Trace($"--InitApp Load application {currentScope?.Tag}");
      }
    }

    protected override void OnDestroy()
    {
      log.Debug($"OnDestroy currentScope {currentScope?.Tag}");
      AndroidEnvironment.UnhandledExceptionRaiser -= OnUnhandledExceptionRaised;
      AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
      System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;

      // Unbinds first so no service callbacks reach this activity after its scope is disposed
      // below.
      this.UnbindService(this);
      base.OnDestroy();

      SoloDependencyProvider.DisposeUiScope(currentScope);
      currentScope = null;
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
    {
      base.OnActivityResult(requestCode, resultCode, data);

      resultCallback?.Invoke(requestCode, resultCode, data);
      resultCallback = null;
    }

    private static void OnUnhandledExceptionRaised(object? sender, RaiseThrowableEventArgs e)
    {
      // Marking it handled stops the runtime from ending the process; the exception is only
      // logged.
      e.Handled = true;
      App.LogUnhandledException(e.Exception);
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
    {
      if (unhandledExceptionEventArgs.ExceptionObject is Exception ex)
        App.LogUnhandledException(ex);
    }

    private static void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
    {
      // Marks the exception as observed so the task scheduler does not escalate it; it is then
      // logged.
      unobservedTaskExceptionEventArgs.SetObserved();
      App.LogUnhandledException(unobservedTaskExceptionEventArgs.Exception);
    }

    private void InitApp()
    {
      // Registers the card view, the cached image and SVG handlers and the ZXing scanner before
      // the App starts its own initialization on the last line.
      CardsViewRenderer.Preserve();

      CachedImageRenderer.Init(true);
      CachedImageRenderer.InitImageViewHandler();
      Registrar.Registered.Register(typeof(SvgImageSource), typeof(FFImageLoadingImageSourceHandler));

      ZXing.Net.Mobile.Forms.Android.Platform.Init();

      SetWindowSoftInputMode();

      EndOfInitialization();

      currentScope.Resolve<App>().InitApp();
    }

    private void ConfigureInsets()
    {
      // API 21–29 use the older system UI visibility flags. API 30 and above keep the default
      // cutout mode and make the content fit inside the system bars.
      if ((int)Android.OS.Build.VERSION.SdkInt >= 21 && Window != null)
      {
        if ((int)Android.OS.Build.VERSION.SdkInt < 30)
        {
          Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
        }
        else
        {
          var attributes = Window.Attributes;
          var controller = Window.InsetsController;

          if (attributes != null && controller != null)
            attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.Default;

          Window.SetDecorFitsSystemWindows(true);
        }

        // Runs for API 21 and above: colors the status bar with the app's dark primary color.
        Window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Pelbevio.InTouch.XForms.Droid.Resource.Color.colPrimaryDark)));
      }
    }

    private void SetWindowSoftInputMode()
    {
      // Pan shifts the window to keep the focused field in view when the keyboard opens.
      Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>()
        .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
    }

    private void ConnectionAlert()
    {
      // If the scope or the service is missing, IsOffline is not true, so no dialog is shown.
      INetworkState? networkState = SoloDependencyProvider.Scope?.Resolve<INetworkState>();

      if (networkState?.IsOffline == true)
      {
        AlertDialog.Builder dialog = new(this);
        dialog.SetTitle(Strings.ConnectionAlert_Title);
        dialog.SetMessage(Strings.ConnectionAlert_Message);
        dialog.SetPositiveButton(Strings.Alert_Settings, (s, e) => { StartActivity(new Intent(Android.Provider.Settings.ActionSettings)); });
        dialog.SetNegativeButton(Strings.Alert_Cancel, (s, e) => {});
        dialog.SetCancelable(true);
        dialog.Show();
      }
    }

    private void GpsAlert()
    {
      // Comparing with false means a missing scope or service yields null, not false, so no alert
      // appears.
      bool gpsOff = SoloDependencyProvider.Scope?.Resolve<IGps>()?.IsEnabled == false;

      if (gpsOff)
      {
        AlertDialog.Builder dialog = new(this);
        dialog.SetTitle(Strings.GpsAlert_Title);
        dialog.SetMessage(Strings.GpsAlert_Message);
        dialog.SetPositiveButton(Strings.Alert_Settings, (s, e) => { StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings)); });
        dialog.SetNegativeButton(Strings.Alert_Cancel, (s, e) => {});
        dialog.SetCancelable(true);
        dialog.Show();
      }
    }

    private void EndOfInitialization()
    {
      // Both dialogs are built on this activity and must be shown on the UI thread. If the device
      // is offline and GPS is off, both dialogs are shown.
      RunOnUiThread(() =>
      {
        ConnectionAlert();
        GpsAlert();
      });
    }

    private async Task RemoteLoginAsync()
    {
      if (remoteLoginRunning)
        return;
      remoteLoginRunning = true;
      try
      {
        var process = currentScope.Resolve<ILogOnProcess>();

        log.Debug($"RemoteLogin {RemoteLoginData.CompanyId}, {RemoteLoginData.VehicleId}, {RemoteLoginData.DriverId}");

        // If this throws, the finally block clears the running flag but RemoteLoginData.Clear is
        // skipped, so the next start or resume tries the login again.
        await process.RemoteLoginAsync(RemoteLoginData.CompanyId, RemoteLoginData.CompanyPin, RemoteLoginData.VehicleId, RemoteLoginData.DriverId, RemoteLoginData.VehiclePin);
      }
      finally
      {
        remoteLoginRunning = false;
      }

      // Runs only after a successful login, so later OnStart or OnResume calls do not repeat it.
      RemoteLoginData.Clear();
    }
  }
}
