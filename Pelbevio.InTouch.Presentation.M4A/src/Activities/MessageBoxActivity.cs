/*
 * Keeps at most one pending alert per MsgType in a static dictionary and shows them on whichever
 * activity of this kind is in the foreground. ShowMessageBox stores or updates the entry and
 * displays it on the UI thread of the current activity. If there is none, it starts
 * TransparentMsgBoxActivity to host it. Setting CurrentActivity in OnResume shows all active boxes
 * again, and clearing it in OnPause hides their dialogs. Access to the dictionary is serialized by
 * locking on it.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.App;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{

	/// <summary>
	/// An activity that shows the pending message boxes.
	/// </summary>
	public class MessageBoxActivity : ThemeSelectorBoundActivity
	{
		private static readonly ILog log = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);

		private static readonly IDictionary<MsgType, PendingMsgBox> pendingMsgBox 
		= new Dictionary<MsgType, PendingMsgBox>(3);

		private static Android.App.Activity currentActivity; 

		/// <summary>
		/// The setter does more than store the value: a non-null activity redraws every active
		/// pending box on it, and null dismisses their dialogs. Exceptions are logged rather than
		/// thrown to the lifecycle callbacks.
		/// </summary>
		internal static Android.App.Activity CurrentActivity {
			get { return currentActivity;} 
			set {
				try {
					currentActivity = value;
                    log.DebugFormat("CurrentActivity set cnt = {1} activity = {0}", value?.ToString() ?? "null", pendingMsgBox.Count);

					lock (pendingMsgBox) {		
						foreach (KeyValuePair<MsgType,PendingMsgBox> pair in pendingMsgBox) {
							PendingMsgBox msg = pair.Value;
							if (value != null) {
								msg.Display (value);
							} else {
								msg.Hide ();
							}
						}
					}
				} catch(Exception ex) {
					log.Error (ex);
				}
			}
		}

		/// <summary>
		/// Reuses the existing entry for the type, so a second call of the same type updates the
		/// one box instead of stacking dialogs.
		/// </summary>
		public static void ShowMessageBox(MsgType type, String title, String text, Intent []showAction, Intent dismissAction) {
			log.DebugFormat ("ShowMessageBox type = {0} title = {1} text = {2}", type, title, text);
			try {
				lock (pendingMsgBox) {
					PendingMsgBox msg;

					if (!pendingMsgBox.ContainsKey (type)) {
						msg = pendingMsgBox [type] = new PendingMsgBox();
					} else {
						msg = pendingMsgBox [type];
					} 

					msg.Set (title, text, showAction, dismissAction);

					if (CurrentActivity != null) {
						CurrentActivity.RunOnUiThread(() => {
							// Reads CurrentActivity again on the UI thread, because it may have
							// become null after the call was queued.
							Activity activity = CurrentActivity; if (activity != null) {
								msg.Display (activity);
							} else {
								StartTransparentActivity ();
							}
						});
					} else {
						StartTransparentActivity ();
					}
				}
			} catch(Exception ex) {
				log.Error (ex);
			}
		}

		/// <summary>
		/// Removing the entry means later activity changes will not show this box again; its open
		/// dialog is closed only if an activity is current.
		/// </summary>
		public static void DismissMessageBox(MsgType type) {
			log.DebugFormat ("DismissMessageBox type = {0}", type);
			try {
				lock (pendingMsgBox) {
					PendingMsgBox msg;

					if (pendingMsgBox.TryGetValue (type, out msg)) 
					{
						pendingMsgBox.Remove (type);

						if (CurrentActivity != null) {
							CurrentActivity.RunOnUiThread(() => {
								msg.DismissDialog();
							});
						}
					}
				}
			} catch(Exception ex) {
				log.Error (ex);
			}
		}

		protected override void OnResume () {
			log.Debug ("OnResume");
			base.OnResume ();

			CurrentActivity = this;
		}

		protected override void OnPause () {
			log.DebugFormat ("OnPause curr {0} this = {1}", currentActivity, this);
			// Only clears the registration when it still points at this activity, so pausing an
			// older activity does not remove a newer one.
			if (CurrentActivity == this) {
				CurrentActivity = null;
			} 

			base.OnPause ();
		}


		private static void StartTransparentActivity() {
            log.Debug("StartTransparentActivity");
            Intent intent = new Intent(Android.App.Application.Context, typeof(TransparentMsgBoxActivity));
            // The context is the application, not an activity, so the intent needs NewTask;
            // ExcludeFromRecents keeps the host out of the recent-tasks list.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ExcludeFromRecents);
            Android.App.Application.Context.StartActivity(intent);
        }

		/// <summary>
		/// Holds one box's content, its actions and its dialog. The box can be shown only while
		/// active is true, and a button press clears that flag.
		/// </summary>
		private class PendingMsgBox {
			private string title;
			private string text;
			private Intent[] showAction;
			private Intent dismissAction;
			private bool active;
			private AlertDialog dialog;

			public void Display (Activity activity) {
				log.DebugFormat ("Display title = {0} act = {1} dialog = {2}", title, active, dialog);
				// An inactive box (already confirmed or closed) is not shown again when activities
				// change.
				if (active) {
					try {
						dialog?.Dismiss ();
						AlertDialog.Builder builder = new AlertDialog.Builder (activity, PreferenceManager.Instance.AlertTheme);
						builder.SetTitle (title);
						builder.SetMessage (text);
						// A Show button appears only when showAction is set. A Close button
						// appears when dismissAction is set, otherwise an OK button, and the
						// dialog cannot be cancelled with Back.
						if (showAction != null) {
							builder.SetPositiveButton (Resource.String.Notification_MsgShow, ShowButtonClick);
						}

						if (dismissAction != null) {
							builder.SetNegativeButton (Resource.String.Notification_MsgClose, DismissButtonClick);
						} else {
							builder.SetNeutralButton (Resource.String.Notification_MsgOK, OkButtonClick);
						}

						builder.SetCancelable (false);
						dialog = builder.Show ();
					} catch(Exception ex) {
						log.Error (ex);
					}
				}
			}

			public void Hide () {
				log.DebugFormat ("Hide title = {0} act = {1} dialog = {2}", title, active, dialog);
				if (dialog != null) {
					dialog.Dismiss ();
					dialog = null;
				}
			}

			public void DismissDialog () {
				log.DebugFormat ("DismissDialog title = {0} act = {1} dialog = {2} curr = {3}", title, active, dialog, currentActivity);
				Dismiss ();
			}

			public void Set (string title, string text, Intent[] showAction, Intent dismissAction) {
				log.DebugFormat ("Set title = {0} act = {1} dialog = {2}", this.title, active, dialog);
				// A changed title or text, or a box with no open dialog, hides the old dialog and
				// makes the box active again; identical content with a dialog still showing keeps
				// it as it is.
				if (!title.Equals (this.title) || !text.Equals (this.text) || dialog == null) {
					this.title = title;
					this.text = text;
					Hide ();
					active = true;
				}

				this.showAction = showAction;
				this.dismissAction = dismissAction;
			}

			private void DismissButtonClick (object sender, DialogClickEventArgs e) {
				log.DebugFormat ("DismissButtonClick title = {0} act = {1} dialog = {2} curr = {3}", title, active, dialog, currentActivity);
				if (dismissAction != null) {
					Android.App.Application.Context.SendBroadcast (dismissAction);
				}
				Dismiss ();
			}

			/// <summary>
			/// Marks the box inactive but leaves it in the dictionary; only DismissMessageBox
			/// removes entries. The lock on pendingMsgBox is re-entrant, so this also works when
			/// called under DismissMessageBox's lock.
			/// </summary>
			private void Dismiss () {
				active = false;
				Hide ();
				// Closes the transparent host once no active box remains, so an empty screen
				// is not left behind.
				bool anyActive = false;
				lock (pendingMsgBox) {
					foreach (PendingMsgBox other in pendingMsgBox.Values) {
						if (other.active) {
							anyActive = true;
						}
					}
				}
				if (!anyActive && CurrentActivity is TransparentMsgBoxActivity) {
					CurrentActivity.Finish ();
					CurrentActivity = null;
				}
			}

			private void OkButtonClick (object sender, DialogClickEventArgs e) {
				log.DebugFormat ("OkButtonClick title = {0} act = {1} dialog = {2} curr = {3}", title, active, dialog, currentActivity);
				Dismiss ();
			}

			private void ShowButtonClick (object sender, DialogClickEventArgs e) {
				log.DebugFormat ("ShowButtonClick title = {0} act = {1} dialog = {2}", title, active, dialog);
				// Starts the show activities, then takes the Close path, so dismissAction is also
				// broadcast when set.
				Android.App.Application.Context.StartActivities (showAction);
				DismissButtonClick (sender, e);
			}
		}
    }
}
