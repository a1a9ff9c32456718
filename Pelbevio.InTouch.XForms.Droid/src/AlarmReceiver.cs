using Android.App;
using Android.Content;
using Android.OS;
using Pelbevio.Mobile.Common.Android.Service;
using Pelbevio.Mobile.Common.Logger;

namespace Pelbevio.InTouch.XForms.Droid
{
	/// <summary>
	/// Receives only wake-up intents with a matching MIME type; these are sent from inside the app
	/// because the receiver is not exported. The type is the one the alarm provider (M4AAlarmProvider) sets.
	/// </summary>
	[BroadcastReceiver(Exported = false)]
	[IntentFilter(new[] { "pelbevio.mobile.forms.WakeUpAction" }, DataMimeType = "vnd.de.pelbevio.mobile.timers/*")]
	internal sealed class AlarmReceiver : BroadcastReceiver
	{
		private static readonly object locker = new object();
		private static readonly Mobile.Contracts.Logger.ILog log = LogManager.GetLogger(typeof(AlarmReceiver));

		public override void OnReceive(Context? context, Intent? intent)
		{
			if (context is null || intent is null)
				return;

			if (intent.Action is null || intent.Type is null)
				return;

			// The lock keeps two concurrent broadcasts from each creating their own shared wake
			// lock.
			lock (locker)
			{
				log.Debug($"OnReceive action={intent.Action} type={intent.Type}");

				if (BackgroundService.WakeLock is null)
				{
					log.Debug("New wake lock");
					BackgroundService.WakeLock = ((PowerManager)context.GetSystemService(Context.PowerService)!).NewWakeLock(WakeLockFlags.Partial, "AlarmReceiver");
					// Reference counting makes each Acquire below need a matching Release,
					// expected to be done by the service.
					BackgroundService.WakeLock?.SetReferenceCounted(true);
				}
			}

			// Taken before starting the service so the device stays awake until the service
			// handles the intent.
			BackgroundService.WakeLock?.Acquire();

			using (var serviceIntent = new Intent(intent.Action, null, context, typeof(InTouchService)))
			{
				// The type is copied over so the service sees the same timer data as the alarm.
				serviceIntent.SetType(intent.Type);
				context.StartService(serviceIntent);
			}
		}
	}
}
