/*
 * Passes one destination to a Java static method over JNI. SendTour turns each of the six strings
 * into a Java local string reference. It places those references and the two floats in an
 * eight-slot argument array on the stack. It then invokes the Java method by name and signature
 * through the shared peer members. The finally block deletes the six local references whether the
 * call returns or throws.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Pelbevio.Mobile.Alk
{
    /// <summary>
    /// The connector to the CoPilot truck navigator: it hands the navigator the tour's destination once
    /// CoPilot has been started with this class as its SDK client.
    /// </summary>
    [Register("com/pelbevio/alk/AlkWrapper", DoNotGenerateAcw = true)]
    public class AlkWrapper : Java.Lang.Object
    {
        /// <summary>
        /// Resolves the Java class by its JNI name; the JniPeerMembers override and SendTour both
        /// use this one instance.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/pelbevio/alk/AlkWrapper", typeof(AlkWrapper));

        /// <summary>
        /// The runtime calls this to wrap an existing Java handle; transfer tells who owns that
        /// reference.
        /// </summary>
        protected AlkWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {}

        public override JniPeerMembers JniPeerMembers => _members;

        [Register("sendTour", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;FF)V", "")]
        public static unsafe void SendTour(string name, string house, string street, string city, string state, string postal, float latitude, float longitude)
        {
            // Joins the method name to its JNI signature (six String parameters, two float
            // parameters, void return); it must match the Java method exactly or the lookup fails.
            const string __id = "sendTour.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;FF)V";
            IntPtr native_name = JNIEnv.NewString(name);
            IntPtr native_house = JNIEnv.NewString(house);
            IntPtr native_street = JNIEnv.NewString(street);
            IntPtr native_city = JNIEnv.NewString(city);
            IntPtr native_state = JNIEnv.NewString(state);
            IntPtr native_postal = JNIEnv.NewString(postal);
            try {
                // Slot order follows the signature: the strings in slots 0 to 5, latitude in 6,
                // longitude in 7.
                JniArgumentValue* __args = stackalloc JniArgumentValue [8];
                __args [0] = new JniArgumentValue(native_name);
                __args [1] = new JniArgumentValue(native_house);
                __args [2] = new JniArgumentValue(native_street);
                __args [3] = new JniArgumentValue(native_city);
                __args [4] = new JniArgumentValue(native_state);
                __args [5] = new JniArgumentValue(native_postal);
                __args [6] = new JniArgumentValue(latitude);
                __args [7] = new JniArgumentValue(longitude);
                _members.StaticMethods.InvokeVoidMethod(__id, __args);
            } finally {
                // Releasing the references in finally keeps repeated calls from filling the JNI
                // local reference table, even when the Java method throws.
                JNIEnv.DeleteLocalRef(native_name);
                JNIEnv.DeleteLocalRef(native_house);
                JNIEnv.DeleteLocalRef(native_street);
                JNIEnv.DeleteLocalRef(native_city);
                JNIEnv.DeleteLocalRef(native_state);
                JNIEnv.DeleteLocalRef(native_postal);
            }
        }
    }
}
