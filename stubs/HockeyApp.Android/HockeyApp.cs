// Stands in for HockeyApp's Android SDK (not served): its resource ids, which the app's designer sets, and the
// registrations of the crash, update and metrics managers (kept; nothing is sent). The crash manager keeps the reports
// of the unhandled exceptions it would upload, with what the app's listener tells of the user.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace HockeyApp
{
    public class Resource
    {
        public class Color
        {
            public static int hockeyapp_background_header, hockeyapp_background_light, hockeyapp_background_white, hockeyapp_button_background, hockeyapp_button_background_pressed, hockeyapp_button_background_selected;
            public static int hockeyapp_text_black, hockeyapp_text_light, hockeyapp_text_normal, hockeyapp_text_white;
        }
        public class Drawable
        {
            public static int hockeyapp_btn_background;
        }
        public class Id
        {
            public static int button_add_response, button_attachment, button_login, button_refresh, button_send, button_update;
            public static int input_email, input_message, input_name, input_password, input_subject, label_author;
            public static int label_date, label_last_updated, label_message, label_text, label_title, label_version;
            public static int list_attachments, list_feedback_messages, text_headline, view_header, web_update_details, wrapper_attachments;
            public static int wrapper_feedback, wrapper_feedback_scroll, wrapper_messages, wrapper_messages_buttons;
        }
        public class Layout
        {
            public static int hockeyapp_activity_expiry_info, hockeyapp_activity_feedback, hockeyapp_activity_login, hockeyapp_activity_update, hockeyapp_fragment_update, hockeyapp_view_feedback_message;
        }
        public class String
        {
            public static int hockeyapp_crash_dialog_app_name_fallback, hockeyapp_crash_dialog_message, hockeyapp_crash_dialog_negative_button, hockeyapp_crash_dialog_neutral_button, hockeyapp_crash_dialog_positive_button, hockeyapp_crash_dialog_title;
            public static int hockeyapp_dialog_error_message, hockeyapp_dialog_error_title, hockeyapp_dialog_negative_button, hockeyapp_dialog_positive_button, hockeyapp_download_failed_dialog_message, hockeyapp_download_failed_dialog_negative_button;
            public static int hockeyapp_download_failed_dialog_positive_button, hockeyapp_download_failed_dialog_title, hockeyapp_error_no_network_message, hockeyapp_expiry_info_text, hockeyapp_expiry_info_title, hockeyapp_feedback_attach_file;
            public static int hockeyapp_feedback_attach_picture, hockeyapp_feedback_attachment_button_text, hockeyapp_feedback_attachment_error, hockeyapp_feedback_attachment_loading, hockeyapp_feedback_email_hint, hockeyapp_feedback_email_hint_required;
            public static int hockeyapp_feedback_failed_text, hockeyapp_feedback_failed_title, hockeyapp_feedback_fetching_feedback_text, hockeyapp_feedback_generic_error, hockeyapp_feedback_last_updated_text, hockeyapp_feedback_max_attachments_allowed;
            public static int hockeyapp_feedback_message_hint, hockeyapp_feedback_message_hint_required, hockeyapp_feedback_name_hint, hockeyapp_feedback_name_hint_required, hockeyapp_feedback_refresh_button_text, hockeyapp_feedback_response_button_text;
            public static int hockeyapp_feedback_select_file, hockeyapp_feedback_select_picture, hockeyapp_feedback_send_button_text, hockeyapp_feedback_send_generic_error, hockeyapp_feedback_send_network_error, hockeyapp_feedback_sending_feedback_text;
            public static int hockeyapp_feedback_subject_hint, hockeyapp_feedback_subject_hint_required, hockeyapp_feedback_title, hockeyapp_feedback_validate_email_empty, hockeyapp_feedback_validate_email_error, hockeyapp_feedback_validate_name_error;
            public static int hockeyapp_feedback_validate_subject_error, hockeyapp_feedback_validate_text_error, hockeyapp_login_email_hint, hockeyapp_login_email_hint_required, hockeyapp_login_headline_text, hockeyapp_login_headline_text_email_only;
            public static int hockeyapp_login_login_button_text, hockeyapp_login_missing_credentials_toast, hockeyapp_login_password_hint, hockeyapp_login_password_hint_required, hockeyapp_paint_dialog_message, hockeyapp_paint_dialog_negative_button;
            public static int hockeyapp_paint_dialog_neutral_button, hockeyapp_paint_dialog_positive_button, hockeyapp_paint_indicator_toast, hockeyapp_paint_menu_clear, hockeyapp_paint_menu_save, hockeyapp_paint_menu_undo;
            public static int hockeyapp_permission_dialog_negative_button, hockeyapp_permission_dialog_positive_button, hockeyapp_permission_update_message, hockeyapp_permission_update_title, hockeyapp_update_button, hockeyapp_update_dialog_message;
            public static int hockeyapp_update_dialog_negative_button, hockeyapp_update_dialog_positive_button, hockeyapp_update_dialog_title, hockeyapp_update_mandatory_toast, hockeyapp_update_version_details_label, library_name;
        }
        public class Style
        {
            public static int HockeyApp_ButtonStyle, HockeyApp_EditTextStyle, HockeyApp_SingleLineInputStyle;
        }
    }
}

namespace HockeyApp.Android
{
    /// <summary>What a crash report tells of the user.</summary>
    public abstract class CrashManagerListener : Java.Lang.Object
    {
        public virtual string UserID => null;
        public virtual string Contact => null;
        public virtual string Description => null;
    }

    /// <summary>A crash as the SDK uploads it: the exception and what the listener tells of the user.</summary>
    public sealed class CrashReport
    {
        internal CrashReport(System.Exception exception, CrashManagerListener listener)
        {
            Exception = exception;
            UserID = listener?.UserID;
            Contact = listener?.Contact;
            Description = listener?.Description;
        }

        public System.Exception Exception { get; }
        public string UserID { get; }
        public string Contact { get; }
        public string Description { get; }
    }

    /// <summary>Registered, it takes the app's unhandled exceptions: the reports it would upload are kept in Reports.</summary>
    public static class CrashManager
    {
        public static CrashManagerListener Listener { get; private set; }

        public static IReadOnlyList<CrashReport> Reports
        {
            get
            {
                lock (Kept)
                    return Kept.ToList();
            }
        }

        private static readonly List<CrashReport> Kept = new List<CrashReport>();

        /// <summary>
        /// Context and appIdentifier go unused here, whereas the SDK uses the identifier to send
        /// crash reports to the app on the HockeyApp server and, on registering, also looks for
        /// reports saved by earlier runs.
        /// </summary>
        public static void Register(Context context, string appIdentifier, CrashManagerListener listener)
        {
            Listener = listener;
            AndroidEnvironment.UnhandledExceptionRaiser -= Keep;
            AndroidEnvironment.UnhandledExceptionRaiser += Keep;
        }

        private static void Keep(object sender, RaiseThrowableEventArgs e)
        {
            lock (Kept)
                Kept.Add(new CrashReport(e.Exception, Listener));
        }
    }

    public static class UpdateManager
    {
        public static Activity Activity { get; private set; }

        /// <summary>
        /// Only records the activity and ignores appIdentifier, whereas the SDK's
        /// UpdateManager.Register asks the HockeyApp server for a newer build of the app and can
        /// show an update dialog in that activity.
        /// </summary>
        public static void Register(Activity activity, string appIdentifier) => Activity = activity;

        public static void Unregister() => Activity = null;
    }
}

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static bool IsRegistered { get; private set; }

        /// <summary>
        /// Only sets the flag and ignores both arguments, whereas the SDK's MetricsManager.Register
        /// hooks the application's activity lifecycle to track user sessions.
        /// </summary>
        public static void Register(Application application, string appIdentifier) => IsRegistered = true;
    }
}
