// Stand-in for the Java side of Mono.Android (Java.Lang, Java.Util, Java.IO, Java.Interop, Android.Runtime).
// There is no JVM: a Java object is its managed peer; JNI handles index a table of managed values, and a
// bound Java class runs only where a test or the start registers an implementation for it (JNIEnv.RegisterClass).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        private IntPtr handle;
        private readonly bool hasPeerHandle;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            this.handle = handle;
            hasPeerHandle = true;
        }

        public IntPtr Handle => handle != IntPtr.Zero || hasPeerHandle ? handle : handle = JNIEnv.NewGlobalRef(this);

        public virtual JniPeerMembers JniPeerMembers => null;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual System.Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            JNIEnv.Bind(value, this);
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class => GetObject<T>(handle, transfer);

        /// <summary>
        /// The transfer argument is ignored, and a handle with no table entry or a value of another
        /// type gives null; Mono.Android's GetObject instead creates a managed wrapper of type T
        /// for a Java object that has none, and releases a transferred reference.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class => JNIEnv.Resolve(handle) as T;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }

    public class Boxed<T> : Object
    {
        public Boxed(T value) => Value = value;
        public T Value { get; }
        public override string ToString() => Convert.ToString(Value, CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed<T> other && Equals(Value, other.Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed class Boolean : Boxed<bool> { public Boolean(bool value) : base(value) { } public override string ToString() => Value ? "true" : "false"; }
    public sealed class Integer : Boxed<int> { public Integer(int value) : base(value) { } }
    public sealed class Long : Boxed<long> { public Long(long value) : base(value) { } }
    public sealed class String : Boxed<string> { public String(string value) : base(value) { } }

    public interface ICharSequence
    {
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// This stub always returns zero here, where a Mono.Android Throwable carries the JNI
        /// reference of its Java exception object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception { public RuntimeException(string message) : base(message) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }
    public class ClassNotFoundException : Exception { public ClassNotFoundException(string message) : base(message) { } }

    /// <summary>A class; its name is the managed type's full name, by which it is found again.</summary>
    public sealed class Class : Object
    {
        private static readonly ConcurrentDictionary<string, System.Type> Types = new ConcurrentDictionary<string, System.Type>();

        private Class(System.Type type)
        {
            Type = type;
            Types[Name] = type;
        }

        public System.Type Type { get; }

        public string Name => Type.FullName;

        public static Class FromType(System.Type type) => new Class(type);

        public static Class ForName(string name) =>
            Types.TryGetValue(name, out var type) || (type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)) != null
                ? new Class(type)
                : throw new ClassNotFoundException(name);

        public override string ToString() => "class " + Name;
    }

    public sealed class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();
        public StringBuilder Append(string value) { builder.Append(value); return this; }
        public override string ToString() => builder.ToString();
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly CultureInfo culture;

        public Locale(CultureInfo culture) => this.culture = culture;

        /// <summary>The device locale: the process's current UI culture.</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentUICulture);

        public string Language => culture.TwoLetterISOLanguageName;

        public override string ToString() => culture.Name.Replace('-', '_');
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;
        public File(File parent, string name) => Path = System.IO.Path.Combine(parent.Path, name);
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        public override string ToString() => Path;
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniPeerMembers JniPeerMembers { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) => Name = name;
        public string Name { get; }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) => Handle = handle;
        public IntPtr Handle { get; }
    }

    public sealed class JniType
    {
        internal JniType(string name) => PeerReference = new JniObjectReference(JNIEnv.NewGlobalRef(name));
        public JniObjectReference PeerReference { get; }
    }

    /// <summary>One JNI call argument: a primitive or a handle.</summary>
    public struct JniArgumentValue
    {
        private readonly long integral;
        private readonly double floating;
        private readonly byte kind;

        public JniArgumentValue(bool value) : this() { integral = value ? 1 : 0; kind = 1; }
        public JniArgumentValue(int value) : this() { integral = value; kind = 2; }
        public JniArgumentValue(long value) : this() { integral = value; kind = 2; }
        public JniArgumentValue(float value) : this() { floating = value; kind = 3; }
        public JniArgumentValue(double value) : this() { floating = value; kind = 3; }
        public JniArgumentValue(IntPtr handle) : this() { integral = (long)handle; kind = 4; }

        internal object Value => kind switch
        {
            1 => integral != 0,
            2 => integral,
            3 => floating,
            _ => JNIEnv.Resolve((IntPtr)integral),
        };
    }

    public partial class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
    }

    /// <summary>Calls into the Java class's registered implementation; ids are "name.(signature)".</summary>
    public sealed unsafe class JniInstanceMethods
    {
        private readonly JniPeerMembers members;

        internal JniInstanceMethods(JniPeerMembers members) => this.members = members;

        /// <summary>
        /// The constructor signature and parameters are ignored here: the stub only checks that an
        /// implementation is registered for the class and returns a new handle bound to null. The
        /// constructor runs later, in FinishCreateInstance, unlike Java.Interop, where this step
        /// creates the Java object itself.
        /// </summary>
        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
        {
            JNIEnv.FindClass(members.JniPeerTypeName);
            return new JniObjectReference(JNIEnv.NewGlobalRef(null));
        }

        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) =>
            Invoke("<init>." + constructorSignature, self, parameters, constructorSignature);

        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
            Invoke(encodedMember, self, parameters, encodedMember);

        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
            Convert.ToBoolean(Invoke(encodedMember, self, parameters, encodedMember));

        internal object Invoke(string id, IJavaPeerable self, JniArgumentValue* parameters, string signature)
        {
            int count = JNIEnv.CountParameters(signature);
            var args = new object[count];
            for (int i = 0; i < count; i++)
                args[i] = parameters[i].Value;
            return JNIEnv.FindClass(members.JniPeerTypeName)(self, id, args);
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;
        public RegisterAttribute(string name, string signature, string connector) : this(name) { Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public sealed class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// This stub returns the delegate unchanged, unlike Mono.Android, which wraps it so that a
        /// managed exception thrown from a Java callback is passed to
        /// AndroidEnvironment.UnhandledExceptionRaiser.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    /// <summary>
    /// The handle table that stands for JNI references, and the Java classes a test or the start provides:
    /// an implementation gets (peer, "name.(signature)", arguments) and returns the method's result.
    /// </summary>
    public static partial class JNIEnv
    {
        private static readonly ConcurrentDictionary<IntPtr, object> Refs = new ConcurrentDictionary<IntPtr, object>();
        private static readonly ConcurrentDictionary<string, Func<object, string, object[], object>> Classes = new ConcurrentDictionary<string, Func<object, string, object[], object>>();
        private static long next;

        public static void RegisterClass(string jniClassName, Func<object, string, object[], object> implementation) => Classes[jniClassName] = implementation;

        public static void UnregisterClass(string jniClassName) => Classes.TryRemove(jniClassName, out _);

        internal static Func<object, string, object[], object> FindClass(string jniClassName) =>
            Classes.TryGetValue(jniClassName, out var implementation)
                ? implementation
                : throw new Java.Lang.ClassNotFoundException(jniClassName.Replace('/', '.'));

        internal static IntPtr NewGlobalRef(object value)
        {
            var handle = (IntPtr)Interlocked.Increment(ref next);
            Refs[handle] = value;
            return handle;
        }

        internal static void Bind(IntPtr handle, object value)
        {
            if (handle != IntPtr.Zero)
                Refs[handle] = value;
        }

        internal static object Resolve(IntPtr handle) => handle != IntPtr.Zero && Refs.TryGetValue(handle, out var value) ? value : null;

        internal static int CountParameters(string signature)
        {
            int count = 0;
            var sig = signature.Substring(signature.IndexOf('(') + 1);
            for (int i = 0; i < sig.Length && sig[i] != ')'; i++, count++)
            {
                while (sig[i] == '[')
                    i++;
                if (sig[i] == 'L')
                    i = sig.IndexOf(';', i);
            }

            return count;
        }

        public static IntPtr NewString(string value) => value == null ? IntPtr.Zero : NewGlobalRef(value);

        /// <summary>
        /// The ownership argument is ignored, so the table entry stays after the read; Mono.Android
        /// deletes the passed reference when ownership is transferred.
        /// </summary>
        public static string GetString(IntPtr handle, JniHandleOwnership transfer) => Resolve(handle) as string;

        public static IntPtr NewArray(Array array) => array == null ? IntPtr.Zero : NewGlobalRef(array.Clone());

        public static Array GetArray(IntPtr handle, JniHandleOwnership transfer, Type elementType) => (Resolve(handle) as Array)?.Clone() as Array;

        public static void CopyArray(IntPtr source, Array destination) => Array.Copy((Array)Resolve(source), destination, destination.Length);

        public static void CopyArray(Array source, IntPtr destination) => Array.Copy(source, (Array)Resolve(destination), source.Length);

        public static void DeleteLocalRef(IntPtr handle) => Refs.TryRemove(handle, out _);
    }

    public static class Extensions
    {
        /// <summary>
        /// This stub only does a managed cast, so an instance whose managed type is not T throws
        /// InvalidCastException, while Mono.Android's JavaCast checks the Java-side type and can
        /// return a new wrapper of type T.
        /// </summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class => instance == null ? null : (T)(object)instance;
    }

    public sealed class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(System.Exception exception) => Exception = exception;
        public System.Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>A new process has no raisers.</summary>
        internal static void Reset() => UnhandledExceptionRaiser = null;

        /// <summary>Offers an exception that escaped to the main loop to the raisers; true if one handled it.</summary>
        internal static bool Raise(System.Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>Library resource ids need no update here: there is one resource table.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
