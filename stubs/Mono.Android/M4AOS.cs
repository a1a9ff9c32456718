// Stand-in for the parts of Android.OS that the M4A app's libraries call: message handlers, handler threads,
// storage state, the process, build facts and bundle arrays.
using System;
using System.Linq;

namespace Android.OS
{
    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Handler Target { get; internal set; }
        public override string ToString() => $"{{ what={What} obj={Obj} }}";
    }

    public partial class Handler
    {
        private readonly ICallback callback;

        public Handler(Looper looper, ICallback callback) : this(looper) => this.callback = callback;

        public interface ICallback
        {
            bool HandleMessage(Message msg);
        }

        public Message ObtainMessage(int what, Java.Lang.Object obj) => new Message { What = what, Obj = obj, Target = this };

        /// <summary>The message goes to the callback first; if that doesn't handle it, to HandleMessage.</summary>
        public bool SendMessage(Message msg)
        {
            Looper.Enqueue(() => { if (callback?.HandleMessage(msg) != true) HandleMessage(msg); }, 0, (this, msg.What));
            return true;
        }

        public virtual void HandleMessage(Message msg) { }

        public bool HasMessages(int what) => Looper.Has((this, what));

        public void RemoveMessages(int what) => Looper.Remove((this, what));
    }

    public sealed partial class Looper
    {
        internal bool Has(object token)
        {
            lock (order)
                return messages.Values.Any(m => Equals(m.Token, token));
        }
    }

    /// <summary>A thread with its own looper, looping until Quit; Looper is there once OnLooperPrepared has run.</summary>
    public class HandlerThread : Java.Lang.Thread
    {
        public HandlerThread(string name) : base(name) { }

        public Looper Looper { get; private set; }

        protected virtual void OnLooperPrepared() { }

        public override void Run()
        {
            Looper.Prepare();
            OnLooperPrepared();
            Looper = Looper.MyLooper();
            Looper.Loop();
        }

        public bool Quit()
        {
            Looper?.Quit();
            return Looper != null;
        }
    }

    /// <summary>The shared storage: always mounted here.</summary>
    public static class Environment
    {
        public const string MediaMounted = "mounted";

        public static string ExternalStorageState => MediaMounted;
    }

    public static partial class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Killing the app's own process ends the app as the system does.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Android.App.AndroidHost.Stop();
        }
    }

    public static partial class Build
    {
        public static string Display { get; set; } = "host";
        public static string Product { get; set; } = "sdk_gphone_x86_64";

        public static partial class VERSION
        {
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public partial class Bundle
    {
        internal void Put(string key, object value) => values[key] = value;
        public void PutByteArray(string key, byte[] value) => values[key] = value;
        public void PutIntArray(string key, int[] value) => values[key] = value;
        public byte[] GetByteArray(string key) => Get<byte[]>(key, null);
        public int[] GetIntArray(string key) => Get<int[]>(key, null);
        public long GetLong(string key) => Get(key, 0L);
    }
}
