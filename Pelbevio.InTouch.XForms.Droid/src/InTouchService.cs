/*
 * Runs as a background service that becomes a foreground service with a persistent notification
 * while the logon process is in the WaitingForTransition state, and drops the foreground state
 * when it moves to any other state. OnCreate sets up dependency resolution, subscribes to login
 * state changes and evaluates the current state once. The foreground flag records whether the
 * notification is up, so repeated events never start or stop the foreground twice. Setting up the
 * notification also removes notification 42, which the boot receiver posts.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Autofac;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.XForms.Droid.Permission;
using Pelbevio.InTouch.XForms.Droid.Platform;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Android.Service;
using Pelbevio.Mobile.Common.Logger;
using System;
using Xamarin.Forms.Platform.Android;

namespace Pelbevio.InTouch.XForms.Droid
{
	[Service(Label = "InTouchService",
		Exported = false,
		ForegroundServiceType = Android.Content.PM.ForegroundService.DataSync)]
	internal sealed class InTouchService : BackgroundService
	{
		private const int MainNotificationId = 12;
		private static readonly Mobile.Contracts.Logger.ILog log = LogManager.GetLogger(typeof(InTouchService));
		/// <summary>
		/// Unix epoch, used to turn the current UTC time into milliseconds for the notification
		/// timestamp.
		/// </summary>
		private static readonly DateTime dt1970 = new DateTime(1970, 1, 1);
		private Android.App.NotificationManager notificationManager;
		private AndroidX.Core.App.NotificationCompat.Builder mainNotificationBuilder;
		private ILogOnProcess logOnProcess;
		/// <summary>
		/// Set to true only after StartForeground has completed; read and written by the login
		/// state handler.
		/// </summary>
		private bool foreground;

		public override void OnCreate()
		{
			// Dependency setup must happen before the logon process is resolved below.
			SoloDependencyProvider.Init(AndroidConstants.MainModule, AndroidConstants.XFormModule);
			base.OnCreate();
			log.Trace("++InTouchService:OnCreate");
			this.logOnProcess = SoloDependencyProvider.MainScope.Resolve<ILogOnProcess>();
			logOnProcess.LoginStateChanged += this.LogOnProcessOnLoginStateChanged;
			this.notificationManager = (Android.App.NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
			// Applies the login state already in place right away; the subscription alone only
			// reacts to later changes.
			this.LogOnProcessOnLoginStateChanged(null, EventArgs.Empty);
			log.Trace("--InTouchService:OnCreate");
		}

		private void StartForeground()
		{
			try
			{
				var context = global::Android.App.Application.Context;
				//create your notification intent
				var groupedNotificationClickIntent = Intent.MakeRestartActivityTask(new ComponentName(context, Java.Lang.Class.FromType(typeof(MainActivity)).Name));
				if (groupedNotificationClickIntent != null) { groupedNotificationClickIntent.SetFlags(ActivityFlags.BroughtToFront); }
				if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
				{
					// Shares its channel id with the boot receiver's notification but is kept
					// quiet here: low importance, no lights, vibration or badge.
					NotificationChannel channel = new NotificationChannel("Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.InTouch", "inTOUCH", NotificationImportance.Low);
					channel.EnableLights(false);
					channel.EnableVibration(false);
					channel.LightColor = Xamarin.Forms.Color.Accent.ToAndroid();
					channel.LockscreenVisibility = NotificationVisibility.Public;
					channel.SetShowBadge(false);
					var channels = new System.Collections.Generic.List<NotificationChannel>() { channel };
					var notificationManager = global::Android.App.Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
					notificationManager?.CreateNotificationChannels(channels);
					this.mainNotificationBuilder = new NotificationCompat.Builder(context, "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.InTouch");
				}
				else
				{
					this.mainNotificationBuilder = new NotificationCompat.Builder(context);
				}

				var pendingFlags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Mutable : 0;
				this.mainNotificationBuilder
					.SetAutoCancel(false)
					.SetContentIntent(PendingIntent.GetActivity(global::Android.App.Application.Context, 0, groupedNotificationClickIntent, pendingFlags))
					.SetContentText(this.Resources?.GetString(Resource.String.service_information) ?? string.Empty)
					.SetContentTitle(this.Resources?.GetString(Resource.String.app_name) ?? string.Empty)
					.SetOngoing(true)
					.SetVisibility(NotificationCompat.VisibilityPublic)
					.SetSmallIcon(Resource.Drawable.notification_icon)
					.SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.icon));
				// With false, this only refreshes the timestamp and icons on the builder and
				// clears notification 42. StartForeground below posts the notification itself.
				this.UpdateMainNotification(false);
				this.StartForeground(MainNotificationId, this.mainNotificationBuilder.Build());
				// Stays false if anything above throws, so the next WaitingForTransition event
				// tries again.
				this.foreground = true;
			}
			catch (Exception e1)
			{
				log.Error(e1);
			}
		}

		private void LogOnProcessOnLoginStateChanged(object? sender, EventArgs eventArgs)
		{
			// Acts only on entering WaitingForTransition while not in the foreground, or on
			// leaving it while in the foreground. Every other combination does nothing.
			if (this.logOnProcess.LoginState == LoginState.WaitingForTransition && !this.foreground)
			{
				this.StartForeground();
			}
			else if (this.foreground && this.logOnProcess.LoginState != LoginState.WaitingForTransition)
			{
				// Passing true removes the persistent notification along with the foreground
				// state.
				this.StopForeground(true);
				this.foreground = false;
			}
		}


		private async void UpdateMainNotification(bool notify)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
			{
				// On Android 13 and later without notification permission, the builder is left
				// unchanged and notification 42 is not cancelled.
				if (!await Permissions.IsPermissionGrantedAsync(PostNotificationsPermission.Instance, true, null))
				{
					return;
				}
			}
			try
			{
				this.mainNotificationBuilder
					.SetWhen((long)(DateTime.UtcNow - dt1970).TotalMilliseconds)
					.SetSmallIcon(Resource.Drawable.notification_icon)
					.SetLargeIcon(BitmapFactory.DecodeResource(global::Android.App.Application.Context.Resources, Resource.Mipmap.icon));
				// Only a true argument reposts the main notification under its id; StartForeground
				// passes false.
				if (notify == true)
				{
					this.notificationManager!.Notify(InTouchService.MainNotificationId, mainNotificationBuilder.Build());
				}
				this.notificationManager!.Cancel(42);
			}
			catch (Exception e1)
			{
				log.Error(e1);
			}
		}
	}
}
