// Stand-in for the parts of Java.Lang and Java.Interop that the M4A app's libraries call (threads, processes,
// static methods of bound classes). There is no JVM: a Java thread is a managed thread, a process a system one.
using System;
using Android.Runtime;

namespace Java.Interop
{
    public partial class JniPeerMembers
    {
        private JniStaticMethods staticMethods;

        public JniStaticMethods StaticMethods => staticMethods ??= new JniStaticMethods(this);
    }

    /// <summary>Calls a static method of the Java class's registered implementation (with no peer).</summary>
    public sealed unsafe class JniStaticMethods
    {
        private readonly JniPeerMembers members;

        internal JniStaticMethods(JniPeerMembers members) => this.members = members;

        public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) =>
            members.InstanceMethods.Invoke(encodedMember, null, parameters, encodedMember);
    }
}

namespace Java.Lang
{
    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable(Action action) => this.action = action;

        public virtual void Run() => action?.Invoke();
    }

    /// <summary>A Java thread: a managed background thread; CurrentThread is the same object for the same thread.</summary>
    public class Thread : Object
    {
        [ThreadStatic]
        private static Thread current;

        private readonly Action action;

        public Thread(Action action) => this.action = action;

        public Thread(string name) => Name = name;

        private Thread(System.Threading.Thread thread) => Name = thread.Name;

        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread thread, Throwable ex);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public IUncaughtExceptionHandler UncaughtExceptionHandler { get; set; }

        public string Name { get; }

        public static Thread CurrentThread() => current ??= new Thread(System.Threading.Thread.CurrentThread);

        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));

        public void Start() => new System.Threading.Thread(() => { current = this; Run(); }) { Name = Name, IsBackground = true }.Start();

        public virtual void Run() => action?.Invoke();
    }

    /// <summary>A process the app started; the device has only logcat, which reads the host's device log.</summary>
    public class Process : Object
    {
        private readonly Action destroy;

        internal Process(System.IO.Stream inputStream, Action destroy)
        {
            InputStream = inputStream;
            this.destroy = destroy;
        }

        public System.IO.Stream InputStream { get; }

        public void Destroy() => destroy();
    }

    public sealed class ProcessBuilder : Object
    {
        private readonly string[] command;

        public ProcessBuilder(params string[] command) => this.command = command;

        public ProcessBuilder RedirectErrorStream(bool redirectErrorStream) => this;

        public Process Start() => Runtime.GetRuntime().Exec(command);
    }

    public sealed class Runtime : Object
    {
        private static readonly Runtime Instance = new Runtime();

        public static Runtime GetRuntime() => Instance;

        public Process Exec(string[] cmdarray) =>
            System.IO.Path.GetFileName(cmdarray[0]) == "logcat"
                ? Android.Util.Log.Logcat()
                : throw new Java.IO.IOException($"Cannot run program \"{cmdarray[0]}\": error=2, No such file or directory");
    }
}

namespace Android.Runtime
{
    public static partial class JNIEnv
    {
        /// <summary>No Java code runs here, so no Java exception is ever pending.</summary>
        public static IntPtr ExceptionOccurred() => IntPtr.Zero;

        public static void ExceptionDescribe() { }

        public static void ExceptionClear() { }
    }

    /// <summary>Names an assembly's resource designer class; the application's (IsApplication) holds the ids of the one
    /// resource table and sets the library designers' ids to them in its UpdateIdValues.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;

        public string FullName { get; }
        public bool IsApplication { get; set; }

        /// <summary>At the process start: the application designer of the loaded assemblies updates the library ids.</summary>
        internal static void UpdateLibraryIds()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (System.Reflection.CustomAttributeExtensions.GetCustomAttribute<ResourceDesignerAttribute>(assembly) is { IsApplication: true } designer)
                    assembly.GetType(designer.FullName)?.GetMethod("UpdateIdValues")?.Invoke(null, null);
            }
        }
    }
}
