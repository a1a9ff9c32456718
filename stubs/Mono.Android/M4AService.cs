// Stand-in for what the M4A app's service and background jobs need of Android beyond the other M4A files: the local
// broadcasts' receivers go with the app's process (the host's Stop), as the process's memory does.
namespace Android.Support.V4.Content
{
    public sealed partial class LocalBroadcastManager
    {
        /// <summary>The receivers go with the app's process.</summary>
        internal static void Reset()
        {
            lock (Instance.receivers)
                Instance.receivers.Clear();
        }
    }
}
