/*
 * Base activity for screens that follow the preferred theme and react to app-wide local
 * broadcasts. OnCreate applies the theme before the base creates the window and registers one
 * nested receiver for theme, plug and quit broadcasts. On these the receiver recreates the
 * activity, re-checks charging, or finishes it, and OnDestroy unregisters it. The class also turns
 * interaction types into activity starts for the presenter layer, with an optional Bundle
 * parameter and request code. It supplies localized strings and station type names as well.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.ActionProviders;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
  /// <summary>The theme selector bound activity.</summary>
  public class ThemeSelectorBoundActivity : Mobile.Forms.M4A.M4APresenterActivity, ILocalStringProvider
  {
    /// <summary> Receives events when the theme has changed! </summary>
    private ThemeChangedReceiver themeChangedReceiver;

    public override void ShowMainInteraction(bool logedin)
    {
      Log.Info("ShowMainInteraction logged in =" + logedin);

      // start the first activity independently from the presenter, else the FillTourPresenter.OnViewReady will kickoff
      var intent = new Intent(this, PreferenceManager.Instance.GetMainActivity(logedin));
      // ClearTask with NewTask wipes the current task, so the main activity becomes its only
      // screen and Back cannot return to earlier ones.
      intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
      StartActivity(intent);
    }

    public override void ApplicationQuit()
    {
      Log.Info("ApplicationQuit");
      // Every activity derived from this class receives this broadcast and finishes itself in the
      // receiver below.
      LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcast(new Intent("pelbevio.mobile.forms.ApplicationQuit"));
    }

    public string GetString(StringType stringType)
    {
      return LocalStringProvider.GetString(stringType);
    }

    public string GetStationType(StationType stationType)
    {
      // Only Unloading and Loading are localized; any other station type shows its enum name.
      switch (stationType)
      {
        case StationType.Unloading:
          return LocalStringProvider.GetString(StringType.Unloading);

        case StationType.Loading:
          return LocalStringProvider.GetString(StringType.Loading);

        default:
          return stationType.ToString();
      }
    }

    /// <summary>The on create.</summary>
    /// <param name="savedInstanceState">The saved instance state.</param>
    protected override void OnCreate(Bundle savedInstanceState)
    {
      // Set the Theme From Preferences
      SetTheme(PreferenceManager.Instance.CurrentTheme);

      // call base
      base.OnCreate(savedInstanceState);

      // One receiver instance serves all three filters, so the single UnregisterReceiver in
      // OnDestroy removes all of them.
      themeChangedReceiver = new ThemeChangedReceiver(this);

      LocalBroadcastManager.GetInstance(this).RegisterReceiver(
        themeChangedReceiver, new IntentFilter("ThemeChanged"));
      LocalBroadcastManager.GetInstance(this).RegisterReceiver(
        themeChangedReceiver, new IntentFilter("PluggedChanged"));
      LocalBroadcastManager.GetInstance(this).RegisterReceiver(
        themeChangedReceiver, new IntentFilter("pelbevio.mobile.forms.ApplicationQuit"));
      CheckBattery();
    }

    protected override void OnDestroy()
    {
      LocalBroadcastManager.GetInstance(this).UnregisterReceiver(
        themeChangedReceiver);

      base.OnDestroy();
    }

    protected override void OnStartInteraction(
      System.Type type,
      object parameter,
      int requestCode)
    {
      Log.Debug("OnStartInteraction type=" + type);
      System.Type activityType = InTouchInteractionMap.Instance.GetActivityType(type);
      // With no parameter, the activity is started by type alone; a request code of -1 means no
      // result is expected.
      if (parameter == null)
      {
        if (requestCode != -1)
        {
          StartActivityForResult(activityType, requestCode);
        }
        else
        {
          StartActivity(activityType);
        }

        return;
      }

      var intent = new Intent(this, InTouchInteractionMap.Instance.GetActivityType(type));
      // The parameter must be a Bundle, or the cast throws; it goes under the key
      // StationDetailsActivity reads back.
      intent.PutExtra("pelbevio.mobile.M4A.PARAM", (Bundle)parameter);
      if (requestCode != -1)
      {
        this.StartActivityForResult(intent, requestCode);
      }
      else
      {
        this.StartActivity(intent);
      }
    }

    private void CheckBattery()
    {
      // Registering a null receiver for the sticky battery broadcast returns its last intent
      // without registering anything.
      Intent batteryStatus = this.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));

      // Are we charging / charged?
      bool isCharging = batteryStatus.GetIntExtra("plugged", 0/*unpluged*/) != 0;
      // How far are we charged?
      int chargeLevel = batteryStatus.GetIntExtra("level", -1);
      int maxLevel = batteryStatus.GetIntExtra("scale", -1);
      Log.DebugFormat("CheckBattery power={0} level = {1}/{2}", isCharging, chargeLevel, maxLevel);
      // The mask limits the change to KeepScreenOn: it is set while charging and cleared
      // otherwise, e.g. unplugging clears it on the next PluggedChanged.
      Window.SetFlags(isCharging ? WindowManagerFlags.KeepScreenOn : 0, WindowManagerFlags.KeepScreenOn);
    }

    /// <summary> Receives events when the Theme has changed using the preference manager.ThemeChanged Value </summary>
    private class ThemeChangedReceiver : BroadcastReceiver
    {
      private readonly ThemeSelectorBoundActivity parent;

      public ThemeChangedReceiver(ThemeSelectorBoundActivity activity)
      {
        this.parent = activity;
      }

      public override void OnReceive(Context context, Intent intent)
      {
        parent.Log.Debug("ThemeChangedReceiver action = " + intent.Action);
        if (intent.Action.Equals("ThemeChanged"))
        {
          // Recreate rebuilds the activity, so OnCreate applies the newly stored theme.
          this.parent.Recreate();
        }
        else if (intent.Action.Equals("pelbevio.mobile.forms.ApplicationQuit"))
        {
          this.parent.Finish();
        }
        else if (intent.Action.Equals("PluggedChanged"))
        {
          parent.CheckBattery();
        }
      }
    }
  }
}
