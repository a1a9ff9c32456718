/*
 * Starts the app and its background service after the device boots, but only when the stored
 * autostart preference is true. The boot broadcast is handed to a JobIntentService, whose worker
 * first tries to bring up the main activity and then the InTouchService, each attempt guarded on
 * its own. On Android 10 and later the activity is reached through a high-priority notification
 * rather than started directly. On Android 12 and later the service is not started from here at
 * all.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Pelbevio.InTouch.XForms.Droid.Permission;
using Pelbevio.InTouch.XForms.Droid.Platform;
using Pelbevio.InTouch.XForms.Utils.Permission;
using System;

namespace Pelbevio.InTouch.XForms.Droid
{
	/// <summary>
	/// Starts app and service
	/// </summary>
	[BroadcastReceiver(Exported = false)]
	[IntentFilter(new[] { Intent.ActionBootCompleted })]
	public sealed class BootCompletedReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context? context, Intent? intent)
		{
			Log.Debug("Pelbevio.InTouch", "Boot completed broadcast received.");
			var action = intent?.Action;
			// Any other action is ignored; a null intent gives a null action, which compares
			// unequal.
			if (Intent.ActionBootCompleted.Equals(action, StringComparison.OrdinalIgnoreCase))
			{
				// The preference defaults to false, so autostart stays off until
				// AutoStartSettingHandler has saved true.
				if (Pelbevio.Mobile.Common.AppPreferences.Get("19FDB406-66C4A04A-C990-4174-9666-0534F386D75B", false))
				{
					Log.Debug("Pelbevio.InTouch", "Auto start is enabled.");
					// Hands the boot intent to the job service, so the start-up work runs in the
					// job rather than inside OnReceive.
					BootCompletedReceiver.BootJobIntentService.EnqueueWork(global::Android.App.Application.Context, intent!);
				}
			}
		}

		private static void StartInTouchService(Intent intent)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
			{
				// https://developer.android.com/about/versions/12/reference/behavior-changes-12
				// https://developer.android.com/about/versions/12/behavior-changes-12
				return;
			}

			Log.Debug("Pelbevio.InTouch", "StartInTouchService");
			// The boot action is reused as the service intent's action.
			var serviceIntent = new Intent(intent.Action!, null, global::Android.App.Application.Context, typeof(InTouchService));
			serviceIntent.SetFlags(ActivityFlags.NewTask);
			// From Android 8 (O) on, a service started from the background needs
			// StartForegroundService; older versions use StartService.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				global::Android.App.Application.Context.StartForegroundService(serviceIntent);
			}
			else
			{
				global::Android.App.Application.Context.StartService(serviceIntent);
			}
		}

		private static async void StartInTouchApplication(Intent intent)
		{
			// Returns early when the post-notifications permission is reported as not granted.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
			{
				if (!await Permissions.IsPermissionGrantedAsync(PostNotificationsPermission.Instance, true, null))
				{
					return;
				}
			}
			Log.Debug("Pelbevio.InTouch", "StartInTouchApplication");
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
			{
				// Android 12 and later require an explicit mutability flag on a PendingIntent.
				// UpdateCurrent updates an existing PendingIntent with request code 0 instead of
				// creating another.
				var pendingFlags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;
				var pendingIntent = PendingIntent.GetActivity(global::Android.App.Application.Context, 0, new Intent(global::Android.App.Application.Context, typeof(MainActivity)), pendingFlags);
				var mainNotificationBuilder = new NotificationCompat.Builder(global::Android.App.Application.Context, "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.InTouch")
					.SetAutoCancel(true)
					.SetContentTitle("inTOUCH 3")
					.SetLocalOnly(true)
					.SetSmallIcon(Resource.Drawable.notification_icon)
					.SetLargeIcon(global::Android.Graphics.BitmapFactory.DecodeResource(global::Android.App.Application.Context.Resources, Resource.Mipmap.icon))
					.SetContentIntent(pendingIntent)
					.SetFullScreenIntent(pendingIntent, true);
				var notificationManager = global::Android.App.Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
				// The channel is created with high importance only when it does not exist yet.
				if (notificationManager?.GetNotificationChannel("Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.InTouch") is null)
				{
					notificationManager?.CreateNotificationChannel(new NotificationChannel("Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.InTouch", "inTOUCH", NotificationImportance.High));
				}
				// Id 42 is the one InTouchService.UpdateMainNotification cancels once the
				// service's foreground notification is set up.
				notificationManager?.Notify(42, mainNotificationBuilder.Build());
			}
			else
			{
				// Before Android 10 the activity is started directly. NewTask is needed because
				// the call comes from the application context, not from an activity.
				var clickIntent = new Intent(intent.Action!, null, global::Android.App.Application.Context, typeof(MainActivity));
				clickIntent.SetFlags(ActivityFlags.NewTask);
				global::Android.App.Application.Context.StartActivity(clickIntent);
			}
		}

		[Service(Permission = "android.permission.BIND_JOB_SERVICE", Exported = false)]
		private class BootJobIntentService : JobIntentService
		{
			/// <summary>
			/// JobIntentService expects one constant job id per service class.
			/// </summary>
			private const int JobId = 1000;

			public static void EnqueueWork(Context context, Intent work)
			{
				var clazz = Java.Lang.Class.FromType(typeof(BootJobIntentService));
				try
				{
					// Enqueue failures are only logged, so in that case the boot broadcast starts
					// nothing.
					JobIntentService.EnqueueWork(context, clazz, JobId, work);
				}
				catch (Exception ex)
				{
					Log.Error("Pelbevio.InTouch", ex.Message);
				}
			}

			protected override void OnHandleWork(Intent intent)
			{
				Log.Debug("Pelbevio.InTouch", "OnHandleWork");
				try
				{
					// Each start runs in its own try block, so a failure to open the app still
					// lets the service start.
					BootCompletedReceiver.StartInTouchApplication(intent);
				}
				catch
				{
					Log.Error("Pelbevio.InTouch", "Application could not be started.");
				}

				try
				{
					BootCompletedReceiver.StartInTouchService(intent);
				}
				catch
				{
					Log.Error("Pelbevio.InTouch", "Service could not be started.");
				}
			}
		}
	}
}
