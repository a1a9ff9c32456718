/*
 * Receives a broadcast and only logs an error saying the device is shutting down. It takes no
 * other action and does not stop the engine.
 */
using System.Reflection;
using Android.Content;
using Pelbevio.Mobile.Common.Logger;

namespace Pelbevio.Mobile.Forms.Service
{
    public class ShutdownReceiver : BroadcastReceiver
    {
        protected static readonly Contracts.Logger.ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public override void OnReceive(Context context, Intent intent)
        {
            Log.Error("ACTION_SHUTDOWN ACTION_SHUTDOWN ACTION_SHUTDOWN !!!");
        }
    }
}
