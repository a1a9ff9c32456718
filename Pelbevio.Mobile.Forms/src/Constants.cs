/*
 * String keys shared across the app. AlarmReceiver's intent filter is built from WakeUpAction and
 * AlarmMimeBase, so changing either changes which broadcasts it accepts.
 */
namespace Pelbevio.Mobile.Forms
{
    public class Constants
    {
        public const string ApplicationQuit = "pelbevio.mobile.forms.ApplicationQuit";
        /// <summary>
        /// Ends in a slash so that appending "*" in AlarmReceiver gives a MIME type that matches
        /// every subtype under this base.
        /// </summary>
        public const string AlarmMimeBase = "vnd.de.pelbevio.mobile.timers/";
        public const string WakeUpAction = "pelbevio.mobile.forms.WakeUpAction";
        public const string InteractionParamKey = "pelbevio.mobile.M4A.PARAM";
        public const string WearableTourAcceptKey = "pelbevio.mobile.M4A.WearableTourAcceptKey";
        public const string WearableTourRejectKey = "pelbevio.mobile.M4A.WearableTourRejectKey";
        public const string WearableMessageAnswerKey = "pelbevio.mobile.M4A.WearableMessageAnswerKey";
    }
}
