/*
 * Shows the app's notifications, snackbars and launcher badge on Android, and turns taps and
 * swipes on a notification into acknowledgements of the matching tour or message. The base class
 * hands in notification data through the overridden hooks, and UpdateNotificationsAsync compares
 * each item with the content hash stored for its Id, so only new or changed items are posted again
 * and vanished ones are cancelled. Each posted notification carries a bundle holding its
 * identifier and optional in-app link. The nested broadcast receiver gets that bundle back on
 * click or dismissal, acknowledges the item through the repositories, and drops it from the shared
 * dictionary under notificationsLock.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Media;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Dependencies;
using Pelbevio.InTouch.XForms.Droid.Permission;
using Pelbevio.InTouch.XForms.Droid.Platform;
using Plugin.CurrentActivity;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Application = Android.App.Application;
using NotificationCompat = AndroidX.Core.App.NotificationCompat;
using NotificationManager = Android.App.NotificationManager;
using NotificationManagerCompat = AndroidX.Core.App.NotificationManagerCompat;
using NotificationVisibility = Android.App.NotificationVisibility;
using PendingIntent = Android.App.PendingIntent;
using PendingIntentFlags = Android.App.PendingIntentFlags;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
	/// <summary>
	/// Android-specific implementation for <see cref="ILocalNotification" />.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:Avoid excessive class coupling", Justification = "No better approach vailable.")]
	public sealed class LocalNotificationImplementation : NotificationManagerBase, IDisposable
	{
		/// <summary>
		/// Android reads a vibration pattern as alternating off and on durations in milliseconds,
		/// so this waits one second and then vibrates for one second. It is shared by the pre-Oreo
		/// builder path and the Tour and Message channels.
		/// </summary>
		private static readonly long[] vibrationPattern = new long[] { 1000, 1000 };

		/// <summary>
		/// The device's default notification sound, used the same way on both paths: set on each
		/// notification before Oreo and on the channels from Oreo on.
		/// </summary>
		private static readonly Android.Net.Uri soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

		private readonly IMessageDataRepository messageDataRepository;

		private readonly ITourDataRepository tourDataRepository;

		private readonly object notificationsLock = new object();

		/// <summary>
		/// Maps a notification Id to the sum of the hash codes of its title, body and Id, as last
		/// posted. UpdateNotificationsAsync uses it to detect changes, and acknowledgement removes
		/// entries. Every access happens inside notificationsLock.
		/// </summary>
		private readonly IDictionary<string, int> notificationsDictionary = new Dictionary<string, int>();

		// Notification action identifier for notification click.
		private const string ActionLocalNotificationClick = "Pelbevio.InTouch.XForms.Droid.Action.LocalNotification.Click";

		// Notification action identifier for notification dismissal.
		private const string ActionLocalNotificationDismissal = "Pelbevio.InTouch.XForms.Droid.Action.LocalNotification.Dismissal";

		/// <summary>
		/// Key of a parcelable Android Uri in the bundle; on click the receiver opens MainActivity
		/// with it.
		/// </summary>
		private const string BundleExtraNotificationInAppNavigationLink = "Pelbevio.InTouch.XForms.Droid.LocalNotification.BundleExtra.InAppNavigationLink";

		private const string BundleExtraNotificationMessageIdentifier = "Pelbevio.InTouch.XForms.Droid.LocalNotification.BundleExtra.MessageIdentifier";

		/// <summary>
		/// Stored as an int, not a string, so AcknowledgeFromNotificationAsync reads it back with
		/// GetInt.
		/// </summary>
		private const string BundleExtraNotificationTourIdentifier = "Pelbevio.InTouch.XForms.Droid.LocalNotification.BundleExtra.TourIdentifier";

		private static readonly ILog log = LogManager.GetLogger(typeof(LocalNotificationImplementation));

		/// <summary>
		/// Created lazily by CheckLocalNotificationBroadcastReceiver; creating it also creates the
		/// channels and registers it for both actions.
		/// </summary>
		private LocalNotificationBroadcastReceiver? broadcastReceiver;

		/// <summary>
		/// Initializes a new instance of the <see cref="LocalNotificationImplementation"/> class.
		/// </summary>
		/// <param name="messageDataRepository">Repository for messages manipulation.</param>
		/// <param name="tourDataRepository">Repository for tours manipulation.</param>
		public LocalNotificationImplementation(IMessageDataRepository messageDataRepository, ITourDataRepository tourDataRepository)
		{
			this.messageDataRepository = messageDataRepository;
			this.tourDataRepository = tourDataRepository;
		}

		/// <summary>
		/// Builds a new compat wrapper over the application context on each access, so no manager
		/// instance is kept.
		/// </summary>
		private NotificationManagerCompat NotificationManager => NotificationManagerCompat.From(Application.Context);

		/// <summary>
		/// Release unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Disposing the receiver unregisters it from the application context.
			this.broadcastReceiver?.Dispose();
		}

		/// <inheritdoc />
		protected override void UpdateApplicationBadge(int badgeValue)
		{
			SetBadge(Application.Context, badgeValue);
		}

		/// <inheritdoc />
		protected override void DissmissNotification(string id)
		{
			// The system notification id is the hash of the string Id, the same value
			// ShowSystemNotificationAsync passes to Notify, so both must keep hashing the Id the
			// same way.
			this.NotificationManager.Cancel(id.GetHashCode());
		}

		/// <inheritdoc />
		protected override void ShowSnackbar(SnackbarData snackSettings)
		{
			// With no current activity the snackbar has no view to attach to, so nothing is shown.
			var currentActivity = CrossCurrentActivity.Current.Activity ?? Application.Context as Android.App.Activity;
			if (currentActivity is null)
			{
				return;
			}

			// The android.R.id.content represents the root android.widget.FrameLayout view of each activity.
			var snackbar = Snackbar.Make(currentActivity.FindViewById<Android.Views.View>(Android.Resource.Id.Content), snackSettings.Message, Snackbar.LengthIndefinite);
			// Replaces the indefinite length given to Make with the caller's timeout. For example,
			// a 4.5 second timeout gives 4500 ms; any fraction of a millisecond is cut off by the
			// int cast.
			snackbar.SetDuration((int)snackSettings.Timeout.TotalMilliseconds);
			var view = snackbar.View;

			// An action button is added only when both a callback and visible text exist;
			// otherwise the snackbar has no action.
			if (snackSettings.ActionPressed is not null && !string.IsNullOrWhiteSpace(snackSettings.ActionText))
			{
				snackbar.SetAction(snackSettings.ActionText, (v) =>
				{
					snackSettings.ActionPressed();
				});
			}

			view.SetBackgroundColor(snackSettings.BackgroundColor.ToAndroid());

			snackbar.Show();
		}

		/// <inheritdoc />
		protected override Task ShowNotificationAsync(NotificationData notification)
		{
			// Posts directly without recording the item in notificationsDictionary, so a later
			// UpdateNotificationsAsync treats the same Id as new.
			return this.ShowSystemNotificationAsync(notification);
		}

		/// <inheritdoc />
		protected override async Task UpdateNotificationsAsync(IEnumerable<NotificationData> notifications)
		{
			// Channel creation and receiver registration happen here on the first update, because
			// ShowNotificationAsync does not call this.
			CheckLocalNotificationBroadcastReceiver();

			IList<NotificationData> notificationsToShow = new List<NotificationData>();
			List<string> notificationsDictionaryKeys;

			lock (this.notificationsLock)
			{
				// Snapshot of the Ids posted before, taken before the loop changes the dictionary.
				// After the loop it holds only the Ids that must be cancelled.
				notificationsDictionaryKeys = this.notificationsDictionary.Keys.ToList();

				// Items with a null Id are skipped. Title and Body are hashed directly, so they
				// are expected to be non-null.
				foreach (var notification in notifications.Where(n => n?.Id is not null))
				{
					// Plain int addition, which wraps on overflow in the default unchecked
					// context; only equality with the stored value matters.
					int hashCodeNewNotification = notification.Title.GetHashCode() + notification.Body.GetHashCode() + notification.Id.GetHashCode();
					if (this.notificationsDictionary.TryGetValue(notification.Id, out int hashCodeOldNotification))
					{
						if (hashCodeNewNotification != hashCodeOldNotification)
						{
							this.notificationsDictionary[notification.Id] = hashCodeNewNotification;
							notificationsToShow.Add(notification);
						}
						else
						{
							// An unchanged notification stays on screen, so its Id is dropped from
							// the cancel list.
							notificationsDictionaryKeys.Remove(notification.Id);
						}
					}
					else
					{
						notificationsToShow.Add(notification);
						this.notificationsDictionary.Add(notification.Id, hashCodeNewNotification);
					}
				}

				// Example: dictionary holds A, B, D; input has A unchanged, B changed, C new. The
				// snapshot ends as [B, D]. B is in notificationsToShow and keeps its updated
				// entry, while D is removed. B and D are then cancelled, and B and C are posted.
				foreach (var id in notificationsDictionaryKeys)
				{
					if (notificationsToShow.All(n => n.Id != id))
					{
						this.notificationsDictionary.Remove(id);
					}
				}
			}

			// System calls are made outside the lock. A changed item is cancelled before it is
			// posted again, so it reappears with fresh content.
			foreach (string id in notificationsDictionaryKeys)
			{
				this.NotificationManager.Cancel(id.GetHashCode());
			}

			foreach (var notification in notificationsToShow)
			{
				// Posting is awaited one by one because each call may await the permission check.
				await ShowSystemNotificationAsync(notification);
			}
		}

		/// <summary>
		/// Opens MainActivity with the link as data. ClearTop and SingleTop reuse an existing
		/// instance instead of stacking a new one. NewTask is required because the caller is a
		/// broadcast receiver, not an activity.
		/// </summary>
		private static Intent CreateActionViewIntent(Context context, Android.Net.Uri? inAppNavigationLink)
		{
			var intent = new Intent(context, typeof(MainActivity));
			intent.SetAction(Intent.ActionView);
			intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop | ActivityFlags.NewTask);
			if (inAppNavigationLink is not null)
			{
				intent.SetData(inAppNavigationLink);
			}

			return intent;
		}

		/// <summary>
		/// SetPackage keeps the broadcast inside this app. UpdateCurrent replaces the extras of an
		/// existing pending intent with the same action and request code. Immutable is set from
		/// Android 12 (S) upward, where a mutability flag must be given.
		/// </summary>
		private static PendingIntent CreateBroadcastIntent(Context context, string intentAction, int requestCode, Android.OS.Bundle intentExtraBundle)
		{
			var intent = new Intent(intentAction);
			intent.SetPackage(context.PackageName);
			intent.PutExtras(intentExtraBundle);

#pragma warning disable CA1416 // Validate platform compatibility
			var flags = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu
				? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent
				: Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;
			// Click and dismissal use the same request code but different actions, so Android
			// keeps them as two separate pending intents.
			return PendingIntent.GetBroadcast(context, requestCode, intent, flags);
#pragma warning restore CA1416 // Validate platform compatibility
		}

		private static Android.OS.Bundle CreateIntentBundle(NotificationData notification)
		{
			// Room for at most one identifier and the optional link.
			var intentExtra = new Android.OS.Bundle(3);
			switch (notification.Kind)
			{
				case NotificationKind.Tour:
					// A tour Id must be numeric: int.Parse throws for any other text, and that
					// stops CreateNotification.
					intentExtra.PutInt(LocalNotificationImplementation.BundleExtraNotificationTourIdentifier, int.Parse(notification.Id));
					break;

				case NotificationKind.Message:
					intentExtra.PutString(LocalNotificationImplementation.BundleExtraNotificationMessageIdentifier, notification.Id);
					break;

				// Alerts carry no identifier, so acknowledging them only logs that no valid id was
				// found.
				case NotificationKind.Alert:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(notification));
			}

			if (notification.NotificationUri is not null)
			{
				// AbsoluteUri throws for a relative Uri, so NotificationUri is expected to be
				// absolute.
				intentExtra.PutParcelable(LocalNotificationImplementation.BundleExtraNotificationInAppNavigationLink, Android.Net.Uri.Parse(notification.NotificationUri.AbsoluteUri));
			}

			return intentExtra;
		}

		private static Android.App.Notification CreateNotification(NotificationData notification)
		{
			// One bundle goes into the notification extras and into both the click and dismissal
			// broadcasts.
			var intentBundle = CreateIntentBundle(notification);

			var context = Application.Context;

			NotificationCompat.Builder builder;

#pragma warning disable CA1416 // Validate platform compatibility
			// From Oreo on, sound, vibration and lights come from the channel chosen by kind.
			// Before Oreo they must be set on each notification.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
			{
				builder = new NotificationCompat.Builder(context, LocalNotificationImplementation.GetChannelId(notification.Kind));
			}
			else
			{
				builder = new NotificationCompat.Builder(context);

				builder.SetDefaults(NotificationCompat.DefaultAll);
				builder.SetSound(soundUri);
				builder.SetVibrate(vibrationPattern);
			}
#pragma warning restore CA1416 // Validate platform compatibility

			// AutoCancel removes the notification when tapped, and the click broadcast then does
			// the acknowledgement and navigation.
			builder
				.SetAutoCancel(true)
				.SetContentTitle(notification.Title)
				.SetContentText(notification.Body)
				.SetExtras(intentBundle)
				.SetLocalOnly(true)
				.SetSmallIcon(Resource.Drawable.ic_notification)
				.SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.appicon))
				.SetStyle(new NotificationCompat.BigTextStyle().BigText(notification.Body))
				.SetVisibility(NotificationCompat.VisibilityPublic)
				.SetContentIntent(CreateBroadcastIntent(context, ActionLocalNotificationClick, notification.Id.GetHashCode(), intentBundle))
				.SetDeleteIntent(CreateBroadcastIntent(context, ActionLocalNotificationDismissal, notification.Id.GetHashCode(), intentBundle));

			var systemNotification = builder.Build();
#pragma warning disable CA1416 // Validate platform compatibility
			// Pre-Oreo only; on newer versions the channel's LightColor applies instead.
			if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
#pragma warning restore CA1416 // Validate platform compatibility
			{
				systemNotification.LedARGB = (int)Xamarin.Forms.Color.Accent.ToAndroid();
			}

			return systemNotification;
		}

		/// <summary>
		/// These ids must match the channels created in CreateNotificationChannels, which also gets
		/// them from this method.
		/// </summary>
		private static string GetChannelId(NotificationKind notificationKind)
		{
			switch (notificationKind)
			{
				case NotificationKind.Tour:
					return "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.Tours";
				case NotificationKind.Message:
					return "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.Messages";
				case NotificationKind.Alert:
					return "Pelbevio.InTouch.XForms.Droid.LocalNotification.Channel.Alerts";
				default:
					throw new ArgumentOutOfRangeException(nameof(notificationKind), notificationKind, null);
			}
		}

		/// <summary>
		/// Sets the badge count on the app's launcher icon (where the launcher supports it).
		/// </summary>
		private static void SetBadge(Context context, int count)
		{
			// The badge broadcast needs the launcher activity's class name; without one the count
			// is not sent.
			var launcherClassName = GetLauncherClassName(context);
			if (launcherClassName is null)
			{
				return;
			}

			// A broadcast some launchers listen for. Launchers that ignore it simply show no
			// badge, and no result is checked.
			var intent = new Intent("android.intent.action.BADGE_COUNT_UPDATE");
			intent.PutExtra("badge_count", count);
			intent.PutExtra("badge_count_package_name", context.PackageName);
			intent.PutExtra("badge_count_class_name", launcherClassName);

			context.SendBroadcast(intent);
		}

		private static string? GetLauncherClassName(Context context)
		{
			// The name of the app's launcher activity for this device.
			if (context != null)
			{
				var packageManager = context.PackageManager;
				if (packageManager != null)
				{
					var intent = new Intent(Intent.ActionMain);
					intent.AddCategory(Intent.CategoryLauncher);

#pragma warning disable CA1416 // Validate platform compatibility
					// Lists every activity that answers MAIN with the LAUNCHER category, across
					// installed packages.
					var resolved = packageManager.QueryIntentActivities(intent, 0);
#pragma warning restore CA1416 // Validate platform compatibility
					foreach (var info in resolved ?? Enumerable.Empty<Android.Content.PM.ResolveInfo>())
					{
						// The first launcher activity whose package equals this app's, ignoring
						// case, is taken.
						if (info.ActivityInfo?.ApplicationInfo?.PackageName?.Equals(context.PackageName, StringComparison.OrdinalIgnoreCase) == true)
						{
							// ActivityInfo.Name holds the fully qualified class name.
							return info.ActivityInfo.Name;
						}
					}
				}
			}

			return null;
		}

		private void CheckLocalNotificationBroadcastReceiver()
		{
			if (this.broadcastReceiver == null)
			{
				this.broadcastReceiver = new LocalNotificationBroadcastReceiver(this);
			}
		}

		private async Task ShowSystemNotificationAsync(NotificationData notification)
		{
			// POST_NOTIFICATIONS runtime permission is only available since Android 13 (Tiramisu).
			// https://developer.android.com/develop/ui/views/notifications/notification-permission
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu)
			{
				// Without the permission the notification is silently dropped; no request is made
				// here.
				if (!await Permissions.IsPermissionGrantedAsync(PostNotificationsPermission.Instance))
				{
					return;
				}
			}

			var systemNotification = CreateNotification(notification);

			// Posting with an existing id replaces that notification rather than adding a second
			// one.
			this.NotificationManager.Notify(notification.Id.GetHashCode(), systemNotification);
		}

		private async Task AcknowledgeFromNotificationAsync(Android.OS.Bundle? intentBundle)
		{
			// Missing extras give -1, and only ids above zero count as tours, so a tour id of 0
			// falls through to the message branch.
			int tourId = intentBundle?.GetInt(LocalNotificationImplementation.BundleExtraNotificationTourIdentifier, -1) ?? -1;
			string? messageId = intentBundle?.GetString(LocalNotificationImplementation.BundleExtraNotificationMessageIdentifier);

			if (tourId > 0)
			{
				lock (this.notificationsLock)
				{
					// Removing the entry means that if the tour shows up in a later update, it is
					// treated as new and posted again.
					if (!this.notificationsDictionary.Remove(tourId.ToString()))
					{
						log.WarnFormat("AcknowledgeFromNotification notification not found {0}", tourId);
					}
				}

				// The dictionary entry is removed before awaiting the repository, so it is gone
				// even if acknowledgement throws.
				await this.tourDataRepository.AcknowledgeTourAsync(tourId);
			}
			else if (!string.IsNullOrWhiteSpace(messageId) && Guid.TryParse(messageId, out Guid messageIdGuid))
			{
				lock (this.notificationsLock)
				{
					// The key is the Guid's default lowercase hyphenated form, so it matches only
					// if the stored Id used that same form.
					if (!this.notificationsDictionary.Remove(messageIdGuid.ToString()))
					{
						log.WarnFormat("AcknowledgeFromNotification notification not found {0}", messageIdGuid);
					}
				}

				await this.messageDataRepository.AcknowledgeMessageAsync(messageIdGuid);
			}
			else
			{
				// Reached for alerts and for bundles with neither a usable tour id nor a Guid
				// message id.
				log.Info("Can not convert the string " + messageId + " to a valid GUID.");
			}
		}

		/// <summary>
		/// Created only through CheckLocalNotificationBroadcastReceiver; it keeps a back-reference
		/// so broadcasts reach the parent's dictionary and repositories.
		/// </summary>
		private sealed class LocalNotificationBroadcastReceiver : BroadcastReceiver
		{
			private readonly LocalNotificationImplementation parent;

			public LocalNotificationBroadcastReceiver(LocalNotificationImplementation parent)
			{
				this.parent = parent;

				CreateNotificationChannels();
				// Channels are created before registration, and both happen from the constructor.
				RegisterBroadcastReceiver();
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Async", "CA1031:Do not catch general exception types", Justification = "Required by aync void base method.")]
			public override async void OnReceive(Context? context, Intent? intent)
			{
				// Broadcasts with a null or blank action are ignored.
				if (!string.IsNullOrWhiteSpace(intent?.Action))
				{
					var notificationBundle = intent.Extras;

					switch (intent.Action)
					{
						case ActionLocalNotificationClick: // User clicked on the notification
							// Acknowledgement runs before navigation, and AcknowledgeAsync
							// swallows failures, so the link is opened even when acknowledging
							// throws.
							await this.AcknowledgeAsync(notificationBundle);

							// Only a parcelable Android Uri under the link key leads to
							// navigation; otherwise a warning is logged and the tap opens nothing.
							if (notificationBundle?.GetParcelable(BundleExtraNotificationInAppNavigationLink) is Android.Net.Uri navigationLink)
							{
								context?.StartActivity(CreateActionViewIntent(context, navigationLink));
							}
							else
							{
								log.Warn("A notification has been tapped, but the URI within the bundle is invalid: " + (notificationBundle?.GetParcelable(BundleExtraNotificationInAppNavigationLink)?.ToString() ?? "(null)"));
							}

							break;

						case ActionLocalNotificationDismissal: // User dismissed the notification
							{
								await this.AcknowledgeAsync(notificationBundle);
							}

							break;

						default:
							log.Info("LocalNotificationImplementation.OnReceive(): The unhandled intent action '" + intent.Action + "' has been received.");
							break;
					}
				}
			}

			/// <summary>
			/// OnReceive is async void, so an exception escaping it could not be awaited by anyone;
			/// this wrapper logs every exception instead.
			/// </summary>
			private async Task AcknowledgeAsync(Android.OS.Bundle? notificationBundle)
			{
				try
				{
					await this.parent.AcknowledgeFromNotificationAsync(notificationBundle);
				}
				catch (Exception ex)
				{
					log.Warn("LocalNotificationImplementation.OnReceive(): Acknowledging the notification failed: " + ex);
				}
			}

			protected override void Dispose(bool disposing)
			{
				// Android's unregisterReceiver drops both filter registrations made by
				// RegisterBroadcastReceiver.
				Application.Context.UnregisterReceiver(this);

				base.Dispose(disposing);
			}

			private static void CreateNotificationChannels()
			{
				// Notification channels are only available since Android 8 (Oreo).
				// Earlier versions are polling the behavior with these setting each time they want to issue a notification
				if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
				{
					// Before Oreo there are no channels, and CreateNotification sets sound and
					// vibration on each notification instead.
					return;
				}

				var channelList = new List<Android.App.NotificationChannel>(3);

				// Marks the channel sound as a notification sonification, so the system routes it
				// on the notification stream.
				var audioAttributes = new AudioAttributes.Builder()
					.SetContentType(AudioContentType.Sonification)
					?.SetUsage(AudioUsageKind.Notification)
					?.Build();

				// Android keeps the user-visible settings of a channel that already exists, so
				// changing sound, vibration or importance here does not affect devices that
				// already have it.
				Android.App.NotificationChannel notificationChannel = new Android.App.NotificationChannel(
					GetChannelId(NotificationKind.Tour),
					Strings.Notification_ChannelDescription_Tours,
					Android.App.NotificationImportance.High);

				notificationChannel.EnableLights(true);
				notificationChannel.EnableVibration(true);
				notificationChannel.SetVibrationPattern(vibrationPattern);
				notificationChannel.SetSound(soundUri, audioAttributes);
				notificationChannel.SetBypassDnd(true);
				notificationChannel.ShouldShowLights();
				notificationChannel.LightColor = Color.Accent.ToAndroid();
				notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
				notificationChannel.SetShowBadge(true);
				channelList.Add(notificationChannel);

				notificationChannel = new Android.App.NotificationChannel(
					GetChannelId(NotificationKind.Message),
					Strings.Notification_ChannelDescription_Messages,
					Android.App.NotificationImportance.High);

				notificationChannel.EnableLights(true);
				notificationChannel.EnableVibration(true);
				notificationChannel.SetVibrationPattern(vibrationPattern);
				notificationChannel.SetSound(soundUri, audioAttributes);
				notificationChannel.SetBypassDnd(true);
				notificationChannel.ShouldShowLights();
				notificationChannel.LightColor = Color.Accent.ToAndroid();
				notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
				notificationChannel.SetShowBadge(true);
				channelList.Add(notificationChannel);

				notificationChannel = new Android.App.NotificationChannel(
					GetChannelId(NotificationKind.Alert),
					Strings.Notification_ChannelDescription_Alerts,
					Android.App.NotificationImportance.High);

				// Alerts light up but do not vibrate, get no explicit sound, and show no launcher
				// badge.
				notificationChannel.EnableLights(true);
				notificationChannel.EnableVibration(false);
				notificationChannel.ShouldShowLights();
				notificationChannel.LightColor = Color.Accent.ToAndroid();
				notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
				notificationChannel.SetShowBadge(false);
				channelList.Add(notificationChannel);

				(Application.Context.GetSystemService(Context.NotificationService) as NotificationManager)
					?.CreateNotificationChannels(channelList);
			}

			/// <summary>
			/// One receiver instance is registered twice, once per action.
			/// </summary>
			private void RegisterBroadcastReceiver()
			{
				// The receiver is registered as not exported on all Android versions,
				// so that the intents we receive come only from our own application or from the operating system.
				ContextCompat.RegisterReceiver(Application.Context, this, new IntentFilter(LocalNotificationImplementation.ActionLocalNotificationClick), ContextCompat.ReceiverNotExported);
				ContextCompat.RegisterReceiver(Application.Context, this, new IntentFilter(LocalNotificationImplementation.ActionLocalNotificationDismissal), ContextCompat.ReceiverNotExported);
			}
		}
	}
}
