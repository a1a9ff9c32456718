/*
 * Watches GPS state and network connectivity and turns their changes into user notifications:
 * StartAsync subscribes to both providers' events, while Halt and Dispose unsubscribe. Both
 * handlers run under one single-slot semaphore, so the shared loss timestamp and the cancellation
 * helper are only touched by one handler at a time. A GPS problem is reported at once. A data
 * connection loss is only reported once it has lasted five minutes, and coming back online cancels
 * the pending warning and clears the notice.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.XForms.Dependencies
{
   internal class ConnectionStateObserver : StartableTaskBase, IDisposable
   {
      private static readonly ILog log = LogManager.GetLogger(typeof(ConnectionStateObserver));

      /// <summary>
      /// Grace period between going offline and the data connection warning; outages shorter than
      /// this never raise it.
      /// </summary>
      private readonly TimeSpan connectivityWarningTimeSpan = TimeSpan.FromMinutes(5);

      private readonly INotificationManager notificationManager;
      private readonly ILogOnProcess logOnProcess;

      private readonly IGps gpsProvider;
      private readonly INetworkState networkState;

      /// <summary>
      /// Serializes the two async void handlers, which could otherwise interleave at each await and
      /// race on the timestamp.
      /// </summary>
      private SemaphoreSlim connectionLocker = new SemaphoreSlim(1);
      /// <summary>
      /// DateTime.MinValue means no outage is being tracked; any other value is the moment the
      /// current outage began.
      /// </summary>
      private DateTime dataConnectionLossDateTime = DateTime.MinValue;

      #region cancellation token

      /// <summary>
      /// Supplies the token for the pending delayed warning; Dispose sets it to null, after which
      /// StartWarningTask returns without scheduling anything.
      /// </summary>
      private CancellationTokenHelper connectionCancellationTokenHelper = new CancellationTokenHelper();

      #endregion

      public ConnectionStateObserver(IGps gpsProvider, INetworkState networkState, INotificationManager notificationManager, ILogOnProcess logOnProcess)
      {
         this.gpsProvider = gpsProvider;
         this.networkState = networkState;
         this.notificationManager = notificationManager;
         this.logOnProcess = logOnProcess;
      }

      #region ITaskUnit

      public override Task StartAsync()
      {
         log.Debug($"Start");
         UpdateEventHandlerRegistrations(true);
         return Task.CompletedTask;
      }

      public override void Halt()
      {
         UpdateEventHandlerRegistrations(false);
      }

      #endregion

      #region IDisposable

      public void Dispose()
      {
         UpdateEventHandlerRegistrations(false);

         connectionCancellationTokenHelper.DisposeSafely();
         connectionLocker.DisposeSafely();

         connectionCancellationTokenHelper = null;
         connectionLocker = null;
      }

      #endregion

      /// <summary>
      /// The GPS provider is optional and only touched when it is not null, while the network state
      /// is (un)subscribed on every call.
      /// </summary>
      private void UpdateEventHandlerRegistrations(bool doRegister)
      {
         if (gpsProvider != null)
         {
            if (doRegister)
            {
               gpsProvider.GpsStateChanged += OnGpsStateChanged;
            }
            else
            {
               gpsProvider.GpsStateChanged -= OnGpsStateChanged;
            }
         }

         if (doRegister)
         {
            networkState.ConnectivityStateChanged += OnOfflineModeChanged;
         }
         else
         {
            networkState.ConnectivityStateChanged -= OnOfflineModeChanged;
         }
      }

      private async void OnGpsStateChanged(object sender, GpsStateChangedEventArgs gpsStateChangedEventArgs)
      {
         log.Debug($"{nameof(OnGpsStateChanged)} GpsState = {gpsStateChangedEventArgs.GpsState}");

         // Skip check when no permission is granted
         bool locationPermissionGranted = await Permissions.IsLocationPermissionGrantedAsync(false);
         if (!locationPermissionGranted)
         {
            return;
         }

         // The permission check runs before the lock is taken, so an event without location
         // permission never waits on the semaphore.
         await connectionLocker.WaitAsync();
         try
         {
            // A fix in time, disabled GPS or missing permission clears the warning; every other
            // state raises it with the current time.
            if (gpsStateChangedEventArgs.GpsState == GpsState.GpsInTime || gpsStateChangedEventArgs.GpsState == GpsState.Disabled || gpsStateChangedEventArgs.GpsState == GpsState.PermissionNotGranted)
            {
               await notificationManager.NotifyGpsReceptionLossAsync(false, DateTime.MinValue);
               return;
            }

            // DateTime.Now records when this loss was noticed and is passed along with the raised
            // flag.
            await notificationManager.NotifyGpsReceptionLossAsync(true, DateTime.Now);
         }
         finally
         {
            _ = connectionLocker.Release();
         }
      }

      private async void OnOfflineModeChanged(object sender, ConnectivityStateChangedEventArgs eventArgs)
      {
         await connectionLocker.WaitAsync();
         try
         {
            log.Debug($"{nameof(OnOfflineModeChanged)} Offline = {eventArgs.IsOffline} LoginState {logOnProcess.LoginState} DataConnectionLossDateTime {dataConnectionLossDateTime}.");

            if (eventArgs.IsOffline)
            {
               // Outages while not logged in are ignored and leave no timestamp, so logging in
               // during an outage raises nothing until the next offline event.
               if (logOnProcess.LoginState != LoginState.LoggedIn)
               {
                  return;
               }

               // A repeated offline event during a tracked outage keeps the first timestamp and
               // does not restart the five-minute delay.
               if (dataConnectionLossDateTime != DateTime.MinValue)
               {
                  return;
               }

               dataConnectionLossDateTime = DateTime.Now;

               // Example: the app goes offline at 10:00 while logged in, and no online event
               // follows, so the warning fires around 10:05 and reports 10:00. The lambda reads
               // the field only when it runs, and it blocks on the async notification on the
               // continuation's thread.
               StartWarningTask(ref connectionCancellationTokenHelper, connectivityWarningTimeSpan,
                                () => notificationManager.NotifyDataConnectionLossAsync(true, dataConnectionLossDateTime).GetAwaiter().GetResult());
            }
            else
            {
               // The timestamp is cleared and the helper cancelled before the await, so a later
               // offline event starts tracking a fresh outage.
               dataConnectionLossDateTime = DateTime.MinValue;
               connectionCancellationTokenHelper.Cancel();

               await notificationManager.NotifyDataConnectionLossAsync(false, DateTime.MinValue);
            }
         }
         finally
         {
            _ = connectionLocker.Release();
         }
      }

      /// <summary>
      /// Schedules warningAction to run once on the thread pool after timeout, unless the helper's
      /// token is cancelled first.
      /// </summary>
      private void StartWarningTask(ref CancellationTokenHelper cancellationTokenHelper, TimeSpan timeout, Action warningAction)
      {
         log.Debug($"{nameof(StartWarningTask)} {timeout}");

         if (cancellationTokenHelper == null)
         {
            return;
         }

         cancellationTokenHelper.Cancel();

         CancellationToken token = cancellationTokenHelper.Token;
         // The same token is passed to Task.Delay and to ContinueWith, so a cancellation before
         // the timeout ends the delay early and skips the continuation. The check inside also
         // drops a cancelled or faulted delay.
         _ = Task.Delay(timeout, token).ContinueWith((task, state) =>
        {
           log.Debug($"{nameof(StartWarningTask)} fire {task.IsCanceled || task.IsFaulted}");
           if (task.IsCanceled || task.IsFaulted)
           {
              return;
           }

           try
           {
              warningAction();
           }
           catch (Exception ex)
           {
              log.Error($"{nameof(StartWarningTask)}", ex);
           }
        },
                null,
                token);
      }
   }
}
