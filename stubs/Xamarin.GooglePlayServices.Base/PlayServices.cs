// Stand-in for Google Play services on the device (a service that is not rebuilt): whether it is available
// (a test may make it missing), and its Task, which the app awaits.
using System.Runtime.CompilerServices;
using Android.Content;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>The state of Play services on this device (default: available).</summary>
        public static int DeviceStatus { get; set; } = ConnectionResult.Success;

        public virtual int IsGooglePlayServicesAvailable(Context context) => DeviceStatus;
    }
}

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task: the result (or failure) of an asynchronous call.</summary>
    public class Task : Java.Lang.Object
    {
        public Task(System.Threading.Tasks.Task<Java.Lang.Object> work) => Work = work;

        public System.Threading.Tasks.Task<Java.Lang.Object> Work { get; }

        public bool IsComplete => Work.IsCompleted;

        public Java.Lang.Object Result => Work.Result;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => task.Work.GetAwaiter();

        public static System.Threading.Tasks.Task<Java.Lang.Object> AsAsync(this Android.Gms.Tasks.Task task) => task.Work;
    }
}
