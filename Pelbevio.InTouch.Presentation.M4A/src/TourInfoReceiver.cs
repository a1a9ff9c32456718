using Android.App;
using Android.Content;
using Android.Support.V4.Content;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Forwards the confirmation of a tour notification as LocalTourConfirmationAction, as MessageActivity's
    /// MessageInfoReceiver does for messages; its owner decides whether to register it.
    /// </summary>
    internal class TourInfoReceiver : BroadcastReceiver
    {
        private readonly Activity parent;

        public TourInfoReceiver(Activity activity)
        {
            this.parent = activity;

            // When the activity is opened from a tour notification that asks for confirmation, the
            // confirmation is forwarded at once.
            var param = this.parent.Intent.GetBundleExtra("pelbevio.mobile.M4A.PARAM");
            if (param != null && param.GetBoolean("LocalTourConfirmationAction", false))
            {
                var confirmAction = new Intent("LocalTourConfirmationAction");
                confirmAction.PutExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey", param);
                LocalBroadcastManager.GetInstance(this.parent).SendBroadcast(confirmAction);
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var confirmAction = new Intent("LocalTourConfirmationAction");
            var param = intent.GetBundleExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey");
            param.PutString("NestedAction", intent.Action);

            confirmAction.PutExtra("Pelbevio.InTouch.Presentation.M4A.BroadcastParamKey", param);
            LocalBroadcastManager.GetInstance(this.parent).SendBroadcast(confirmAction);
        }
    }
}
