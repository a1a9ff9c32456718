/*
 * Shows the message conversation and sends new messages, with optional image attachments, through
 * the SendMessage event. In OnCreate the list, the edit box, the send, template and attach
 * buttons, and the list adapter are wired up; MessageViewConverter then fills each list row and
 * MakeMessageBubble adds its attachments. Picked images collect in the attachments list. They
 * appear as removable buttons via RefreshAttachmentsView and are read into the event arguments
 * when the send button is pressed. A broadcast receiver is active only between OnResume and
 * OnPause, and thumbnail bitmaps are cached per file name until OnDestroy recycles them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Forms.UI;
using Pelbevio.InTouch.Business.M4A.Presenters;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// Activity that lists the exchanged messages and allows sending new ones with image attachments.
    /// </summary>
    [Activity(Label = "@string/Message_Label", WindowSoftInputMode = SoftInput.StateVisible | SoftInput.AdjustResize)]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(InTouch.Business.M4A.Presenters.M4AMessagePresenter))]
    public class MessageActivity : MenuActionBarActivity, Pelbevio.InTouch.Contracts.Presentation.IMessageInteraction
    {
        /// <summary>
        /// Request code that OnAttachFilePressed passes to the chooser, so OnActivityResult can
        /// tell which results are image picks.
        /// </summary>
        private const int ImageIntentCode = 1001;
        /// <summary>
        /// Content URIs of the images picked but not yet sent; OnActivityResult adds to it, the
        /// remove buttons and a finished send take from it.
        /// </summary>
        private List<Android.Net.Uri> attachments;
        private ListView messageList;
        private MultiAutoCompleteTextView editBox;
        private View sendButton;
        private ImageButton templateButton;
        private SoloAdapter<IMessage> messageAdapter;
        private BroadcastReceiver messageInfoReceiver;
        /// <summary>
        /// Thumbnails keyed by attachment file name, so a message row that is rebuilt reuses the
        /// bitmap instead of decoding the file again; OnDestroy recycles every entry.
        /// </summary>
        private readonly Dictionary<string, Bitmap> attachmentDrawablesCache = new Dictionary<string, Bitmap>();
        /// <summary>
        /// Created in OnCreate from the template button; GetSubInteraction hands it out when
        /// ITextSelectionInteraction is requested.
        /// </summary>
        private ITextSelectionInteraction textSelectionInteraction;

        /// <summary>
        /// Raised when the user pressed a 'navigate home' button.
        /// Subscribers should navigate to their home view.
        /// </summary>
        public event EventHandler HomeRequest
        {
            // Subscribing throws, so no presenter can attach to this event; removing a handler
            // does nothing.
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Raised when the user pressed the send button.
        /// </summary>
        public event EventHandler<Contracts.Presentation.SendMessageEventArgs> SendMessage;

        /// <summary>
        /// no implementation because template button has a menu now
        /// </summary>
        public event EventHandler TemplateRequest
        {
            // Same pattern as HomeRequest: adding a handler throws NotSupportedException and
            // removing one is a no-op.
            add { throw new NotSupportedException(); }
            remove { }
        }

        public bool KeyboardIsActivated { get;set;}

        protected override int ActivityMenuId => Resource.Id.Menu_Messages;

        /// <summary>
        /// Add a template text to the message box.
        /// </summary>
        /// <param name="messageTemplate">The template to add.</param>
        public void AddTemplate(string messageTemplate)
        {
            // Newlines in the template become the platform newline, and the text is appended to
            // whatever is already typed, not put in its place.
            this.editBox.Text += messageTemplate.Replace("\n", System.Environment.NewLine); 
            // Moves the cursor to the end so further typing continues after the inserted template.
            this.editBox.SetSelection(this.editBox.Text.Length);
        }

        /// <summary>
        /// Shows the view.
        /// </summary>
        public void Show()
        {
        }

        /// <summary>
        /// Replaces the list contents and decides whether the list should jump to its end.
        /// </summary>
        public void Update(IEnumerable<IMessage> messages, bool scrollToEnd)
        {
            var array = messages.ToArray();
            // Scrolling is forced unless the caller declines it and the new set looks like the
            // same list: same count and same first Guid. For example, 5 rows replaced by 6
            // scrolls, while 5 rows replaced by 5 with the same first message keep the user's
            // position. The count test runs before GetItem(0), so the adapter is never asked for
            // an item when the list is empty.
            var scroll = scrollToEnd || array.Length == 0 || array.Length != this.messageList.Count || array[0].Guid != this.messageAdapter.GetItem(0).Guid;
            // AlwaysScroll makes the ListView jump to the bottom when the data changes; Normal
            // leaves the current position alone.
            this.messageList.TranscriptMode = scroll ? TranscriptMode.AlwaysScroll : TranscriptMode.Normal;
            this.messageAdapter.SetItems(array);
        }

        /// <summary>
        /// Returns the sub/child view for this view.
        /// </summary>
        /// <typeparam name="T">interface type</typeparam>
        /// <returns>The requested interface</returns>
        /// <example>to access a TextSelectionInteraction you would write <example>Interaction.GetSubInteraction&lt; TextSelectionInteraction &gt;()</example>.</example>
        /// <exception cref="ArgumentException">No interface for the requested <c>T</c> found.</exception>
        public override T GetSubInteraction<T>()
        {
            // Only ITextSelectionInteraction is answered here, with the template interaction made
            // in OnCreate; every other type goes to the base class.
            if (typeof(ITextSelectionInteraction) == typeof(T))
            {
                return this.textSelectionInteraction as T;
            }

            return base.GetSubInteraction<T>();
        }

        /// <summary>
        /// Raises the send message event.
        /// </summary>
        /// <param name="e">The <see cref="Contracts.Presentation.SendMessageEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSendMessage(Contracts.Presentation.SendMessageEventArgs e)
        {          
            this.SendMessage?.Invoke(this, e);
        }

        /// <summary>
        /// OnCreate is called when the activity is created.
        /// </summary>
        /// <param name="bundle">
        /// This parameter would contain a bundle if the activity is created from a previously exited one
        /// Or if the device has entered a state in which Android will recreate activities on command.
        /// </param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.Message);

            this.messageList = this.FindViewById<ListView>(Resource.Id.Message_listView);
            this.editBox = this.FindViewById<MultiAutoCompleteTextView>(Resource.Id.Message_EditView);
            this.sendButton = this.FindViewById<View>(Resource.Id.Message_Send);
            this.templateButton = this.FindViewById<ImageButton>(Resource.Id.Message_TemplateButton);
            var attachFileButton = this.FindViewById<ImageButton>(Resource.Id.Message_AttachFileButton);

            this.sendButton.Click += this.OnSendButtonPressed;
            this.editBox.TextChanged += this.OnUnsentTextChanged;

            // The adapter calls MessageViewConverter to fill each row from the MessageListItem
            // layout.
            this.messageAdapter = new SoloAdapter<IMessage>(this.MessageViewConverter, this, Resource.Layout.MessageListItem);
            this.messageList.Adapter = this.messageAdapter;
            // New rows grow from the bottom, so the newest message sits next to the edit box.
            this.messageList.StackFromBottom = true;

            this.textSelectionInteraction = new TemplateSelectionInteraction(this, this.templateButton);

            this.attachments = new List<Android.Net.Uri>();
            attachFileButton.Click += this.OnAttachFilePressed;

            // Built here but only registered while the activity is resumed. Its constructor may
            // already send a confirmation broadcast from this activity's launch intent.
            this.messageInfoReceiver = new MessageInfoReceiver(this);

            // Runs on a pool thread because SendWearableMessage sleeps before raising the event.
            ThreadPool.QueueUserWorkItem(o => this.SendWearableMessage());
        }

        /// <summary>
        /// OnDestroy method. Used to recycle all bitmaps and release estate
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Frees the native memory of each cached thumbnail before the cache is emptied, so no
            // bitmap outlives the activity.
            foreach (var thumbnail in this.attachmentDrawablesCache.Values)
            {
                thumbnail.Recycle();
                thumbnail.Dispose();
            }

            this.attachmentDrawablesCache.Clear();
        }

        /// <summary>
        /// Called when activity resumed from paused state
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The receiver gets local "MessageNotificationAction" broadcasts only while this
            // activity is in the foreground; OnPause undoes this registration.
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(this.messageInfoReceiver, new IntentFilter("MessageNotificationAction"));
        }

        /// <summary>
        /// Called when activity pass to paused state
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(this.messageInfoReceiver);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Cancelled picks and results for other request codes are ignored.
            if (requestCode == ImageIntentCode && resultCode == Result.Ok)
            {
                this.Log.DebugFormat("Selected image for message {0}", data.Data);
                // Attachments are unique by URI path, so picking the same image twice adds it once
                // and the attachment buttons are not rebuilt.
                if (!this.attachments.Exists(a => a.Path == data.Data.Path))
                {
                    this.attachments.Add(data.Data);
                    this.RefreshAttachmentsView();
                }
            }
        }

        /// <summary>
        /// Handles an activity started with a reply from a wearable's remote input. If the launch
        /// intent carries a non-empty reply, it is sent as a message and the activity closes.
        /// Without that key, or with an empty reply, nothing happens.
        /// </summary>
        private async void SendWearableMessage()
        {
            var wearableAnswer = Android.Support.V4.App.RemoteInput.GetResultsFromIntent(this.Intent);
            if (wearableAnswer != null && wearableAnswer.ContainsKey("pelbevio.mobile.M4A.WearableMessageAnswerKey"))
            {
                string reply = wearableAnswer.GetCharSequence("pelbevio.mobile.M4A.WearableMessageAnswerKey");
                if (reply != string.Empty)
                {
                    var e = new Contracts.Presentation.SendMessageEventArgs(reply);
                    // Blocks the pool thread it runs on for half a second before the event is
                    // raised on the UI thread.
                    System.Threading.Thread.Sleep(500);
                    this.RunOnUiThread(() =>
                        {
                            this.OnSendMessage(e);               
                        });
                    // Called right after queuing the send, so the activity finishes without
                    // showing the conversation to the user.
                    Finish();
                }
            }
        }

        /// <summary>
        /// Does nothing when the edit box is empty. Otherwise it builds the event arguments from
        /// the text, adds each pending attachment's bytes, raises SendMessage, then clears the box
        /// and the attachment buttons.
        /// </summary>
        private async void OnSendButtonPressed(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.editBox.Text))
            {
                var e1 = new Contracts.Presentation.SendMessageEventArgs(this.editBox.Text);
                
                if (this.attachments.Count > 0)
                {
                    // Snapshot of the attachments, so images picked while the background read runs
                    // are neither read nor removed.
                    var toSend = this.attachments.ToList();
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        foreach (var attachment in toSend)
                        {
                            using (var stream = new MemoryStream())
                            {
                                // Each image is read fully into memory through the content
                                // resolver on a worker thread, keeping the UI thread free during
                                // the copy.
                                this.ContentResolver.OpenInputStream(attachment).CopyTo(stream);
                                // GetFileNameFromUri queries the content provider; it returns an
                                // empty string when the query gives no cursor.
                                string fileName = this.GetFileNameFromUri(attachment);

                                e1.AddAttachment(fileName, stream.ToArray());
                            }
                        }

                    });

                    // The sent attachments are removed after the task, so RefreshAttachmentsView
                    // afterwards shows only attachments added meanwhile.
                    this.attachments.RemoveAll(a => toSend.Contains(a));
                }

                // Raised back on the UI thread after the await, and only once every attachment has
                // been added to e1.
                this.OnSendMessage(e1);

                this.editBox.Text = string.Empty;
                this.RefreshAttachmentsView();
            }
        }

        private void OnUnsentTextChanged(object sender, EventArgs e)
        {
            // The send button is enabled only while there is text, which matches the empty-text
            // check in OnSendButtonPressed.
            this.sendButton.Enabled = this.editBox.Text.Length != 0;
        }

        private void OnAttachFilePressed(object sender, EventArgs e)
        {
            var intent = new Intent();
            intent.SetType("image/*");
            intent.SetFlags(ActivityFlags.NewDocument);
            intent.SetAction(Intent.ActionGetContent);
            this.StartActivityForResult(Intent.CreateChooser(intent, string.Empty), ImageIntentCode);
        }

        /// <summary>
        /// Fills one row: bubble side and attachments, message text, sender name (hidden when
        /// blank) and timestamp.
        /// </summary>
        private void MessageViewConverter(IMessage message, View view, bool newView)
        {
            var sender = (TextView)view.FindViewById(Resource.Id.MessageListitem_SenderName);
            var senderDateTime = (TextView)view.FindViewById(Resource.Id.MessageListitem_SenderDateTime);
            var senderText = (TextView)view.FindViewById(Resource.Id.MessageListitem_Text);

            this.MakeMessageBubble(message, view);

            senderText.Text = message.Text;
            // With both names empty this gives a single space, which IsNullOrWhiteSpace treats as
            // blank, so the sender label is hidden.
            var senderName = $"{message.SenderFirstName} {message.SenderLastName}";
            sender.Text = senderName;
            sender.Visibility = string.IsNullOrWhiteSpace(senderName)? ViewStates.Gone: ViewStates.Visible;
            var localDateTime = message.Timestamp.ToLocalTime();
            // Messages from today show only the time format and older ones the full date-time
            // format. For example, a message from yesterday at 14:05 gets the date-time pattern.
            var timeFormat = localDateTime.Date.Equals(DateTime.Today) ? PreferenceManager.Instance.TimeFormat : PreferenceManager.Instance.DateTimeFormat;
            senderDateTime.Text = localDateTime.ToString(timeFormat);
        }

        private void MakeMessageBubble(IMessage message, View view)
        {
            // Rows whose root is not a LinearLayout, or that lack the bubble view, are left
            // without bubble styling and attachments.
            var messageView = (view as LinearLayout);
            var bubble = view.FindViewById<LinearLayout>(Resource.Id.MessageListItem_SpeechBubble);
            if (messageView != null && bubble != null)
            {
                // The dark theme uses white bubbles and the light theme black ones; messages from
                // the vehicle go on the right, all others on the left.
                var dark = PreferenceManager.Instance.IsDark;
                if (message.FromVehicle)
                {
                    // right bubble
                    bubble.SetBackgroundResource(dark ? Resource.Drawable.speechbubble_white_right : Resource.Drawable.speechbubble_black_right);
                    messageView.SetGravity(GravityFlags.Right);
                }
                else
                {
                    // left bubble
                    bubble.SetBackgroundResource(dark ? Resource.Drawable.speechbubble_white_left : Resource.Drawable.speechbubble_black_left);
                    messageView.SetGravity(GravityFlags.Left);
                }

                var attachmentsView = view.FindViewById<LinearLayout>(Resource.Id.MessageListItem_Attachments);
                // Rows are recycled, so the views left over from the message shown before are
                // cleared first.
                attachmentsView.RemoveAllViews();

                foreach (var attachment in message.AttachedFiles)
                {
                    // Gives the lower-case extension without the dot. For example, "Photo.JPG"
                    // becomes "jpg", and a name without an extension gives an empty string, which
                    // falls to the text case.
                    string extension = (System.IO.Path.GetExtension(attachment.FileName) ?? string.Empty).ToLower().Trim('.', ' '); 
                    View fileView;
                    switch (extension)
                    {
                        case "png":
                        case "jpg":
                        case "jpeg":
                        case "gif":
                        case "bmp":
                            var imageView = new ImageView(this);

                            // If the file is missing, an empty ImageView is still added, and it
                            // can still be clicked.
                            if (File.Exists(attachment.FileName))
                            {
                                if (!this.attachmentDrawablesCache.ContainsKey(attachment.FileName))
                                {
                                    // The thumbnail is made once per file name at most 100 by 100
                                    // and then stays in the cache until OnDestroy.
                                    var thumbnail = attachment.FileName.CreateBitmapThumbnail(100, 100);
                                    this.attachmentDrawablesCache.Add(attachment.FileName, thumbnail);
                                }

                                imageView.SetImageBitmap(this.attachmentDrawablesCache[attachment.FileName]);
                                imageView.SetAdjustViewBounds(true);
                                imageView.SetMaxWidth(100);
                                imageView.SetMaxHeight(100);
                            }

                            fileView = imageView;
                            break;
                        default:
                            var text = new TextView(this) { Text = System.IO.Path.GetFileName(attachment.FileName) };
                            text.SetTextSize(ComplexUnitType.Dip, 16);
                            text.SetTextColor(Android.Graphics.Color.Gray);
                            fileView = text;
                            break;
                    }

                    fileView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                    fileView.SetPadding(0, 6, 0, 0);
                    fileView.Click += (s, e) =>
                    {
                        // The attachment is opened in an outside viewer chosen by MIME type.
                        var uri = Android.Net.Uri.FromFile(new Java.IO.File(attachment.FileName));
                        var ext = extension;
                        // Files without an extension are treated as PNG for the MIME lookup.
                        if (string.IsNullOrEmpty(ext))
                        {
                            ext = "png";
                        }

                        var mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext);
                        // When no MIME type is known for the extension, the click does nothing.
                        if (mimeType != null)
                        {
                            var intent = new Intent(Intent.ActionView);
                            intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewDocument | ActivityFlags.NewTask);
                            intent.SetDataAndType(uri, mimeType);
                            this.StartActivity(intent);
                        }
                    };
                    attachmentsView.AddView(fileView);
                }
            }
        }

        /// <summary>
        /// Rebuilds the row of pending attachment buttons from the attachments list. The row stays
        /// hidden unless at least one URI yields a non-empty display name.
        /// </summary>
        private void RefreshAttachmentsView()
        {
            var attachmentsView = this.FindViewById<LinearLayout>(Resource.Id.Message_EditViewAttachments);
            attachmentsView.RemoveAllViews();
            attachmentsView.Visibility = ViewStates.Gone;

            foreach (var uri in this.attachments)
            {
                string fileName = this.GetFileNameFromUri(uri);
                if (!string.IsNullOrEmpty(fileName))
                {
                    var attachment = new Button(this);
                    attachment.Text = fileName;
                    attachment.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                    attachment.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.remove, 0, 0, 0);
                    // Tints the remove icon red. It relies on
                    // SetCompoundDrawablesWithIntrinsicBounds having set the left drawable, which
                    // is the first in the returned set.
                    attachment.GetCompoundDrawables().First().SetColorFilter(Android.Graphics.Color.Red, PorterDuff.Mode.Multiply);
                    attachment.Click += (s, e) =>
                    {
                        // Each button removes its own URI and rebuilds the row; if the URI is
                        // already gone, nothing is redrawn.
                        if (this.attachments.Remove(uri))
                        {
                            this.RefreshAttachmentsView();
                        }
                    };
                    attachmentsView.AddView(attachment);
                    attachmentsView.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Reads the "_display_name" column of the first row the content provider returns for the
        /// URI.
        /// </summary>
        private string GetFileNameFromUri(Android.Net.Uri contentUri)
        {
            string[] proj = { "_display_name" };
            using (var cursor = this.ContentResolver.Query(contentUri, proj, null, null, null))
            {
                if (cursor != null)
                {
                    var col = cursor.GetColumnIndexOrThrow("_display_name");
                    cursor.MoveToFirst();
                    return cursor.GetString(col);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Passes confirmations on as local "LocalMessageConfirmationAction" broadcasts carrying a
        /// parameter bundle, both at construction and for each notification it receives.
        /// </summary>
        private class MessageInfoReceiver : BroadcastReceiver
        {
            private readonly Activity parent;

            public MessageInfoReceiver(Activity activity)
            {
                this.parent = activity;

                // When the activity was launched with a parameter bundle whose
                // "LocalMessageConfirmationAction" flag is true, that bundle is broadcast back at
                // once as a confirmation.
                var param = this.parent.Intent.GetBundleExtra("pelbevio.mobile.M4A.PARAM");
                if (param != null)
                {
                    if (param.GetBoolean("LocalMessageConfirmationAction", false))
                    {
                        var confirmAction = new Intent("LocalMessageConfirmationAction");
                        confirmAction.PutExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey", param);
                        LocalBroadcastManager.GetInstance(this.parent).SendBroadcast(confirmAction);
                    }
                }
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var confirmAction = new Intent("LocalMessageConfirmationAction");
                var param = intent.GetBundleExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey");
                // The incoming action name is stored in the bundle under "NestedAction", so
                // whoever receives the confirmation can tell which notification caused it.
                param.PutString("NestedAction", intent.Action);

                confirmAction.PutExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey", param);
                LocalBroadcastManager.GetInstance(this.parent).SendBroadcast(confirmAction);
            }
        }
    }
}
