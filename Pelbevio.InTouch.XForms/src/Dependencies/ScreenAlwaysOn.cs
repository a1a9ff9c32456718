/*
 * Keeps the screen awake while the device is not running on battery and lets it sleep otherwise.
 * The battery state is checked again on start, on resume and on every battery change. OnStart
 * subscribes to the static Battery event and Dispose removes the handler. OnSleep always lets the
 * screen sleep, whatever the battery state.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.Mobile.Common.Logger;
using System;
using Pelbevio.Mobile.Contracts;
using Xamarin.Essentials;

namespace Pelbevio.InTouch.XForms.Dependencies
{
    internal sealed class ScreenAlwaysOn : IAppStateAwareTask, IDisposable
    {
        private readonly IScreenLock screenLock;
        private static readonly Mobile.Contracts.Logger.ILog Log = LogManager.GetLogger(typeof(ScreenAlwaysOn));

        public ScreenAlwaysOn(IScreenLock screenLock)
        {
            this.screenLock = screenLock;
        }

        public void OnStart()
        {
            SetScreenDependingOn(Battery.State);
            Battery.BatteryInfoChanged += BatteryInfoChanged;
        }

        public void OnSleep()
        {
            screenLock.AllowToFallAsleep();
        }

        public void OnResume()
        {
            SetScreenDependingOn(Battery.State);
        }

        public void Dispose()
        {
            Battery.BatteryInfoChanged -= BatteryInfoChanged;
        }

        private void BatteryInfoChanged(object? sender, BatteryInfoChangedEventArgs e)
        {
            Log.Debug($"BatteryStatusChanged. New battery status {e.State}");
            SetScreenDependingOn(e.State);
        }

        /// <summary>
        /// Only Discharging and NotCharging let the screen sleep; any other state, such as
        /// Charging, Full or Unknown, keeps it on.
        /// </summary>
        private void SetScreenDependingOn(BatteryState batteryState)
        {
            if (batteryState == BatteryState.Discharging || batteryState == BatteryState.NotCharging)
            {
                screenLock.AllowToFallAsleep();
                Log.Debug($"SetScreenDependingOn. Screen has been unlocked and can fall asleep.");
            }
            else
            {
                screenLock.KeepScreenOn();
                Log.Debug($"SetScreenDependingOn. Screen has been locked and will stay active.");
            }
        }
    }
}
