/*
 * Lets managed code call the Java class com/pelbevio/sygic/SygicWrapper through JNI, and lets Java
 * call back into managed subclasses that override its methods. Outgoing calls work the same way in
 * each public virtual member: arguments are packed into a stackalloc'd JniArgumentValue array,
 * with strings and arrays first turned into JNI local references, and the Java method is then
 * invoked through the shared _members table using a "name.signature" id. Each local reference is
 * released in a finally block. Incoming calls go through the handler named in each Register
 * attribute: it lazily builds a delegate over an n_ method, and that method finds the managed
 * peer, converts the arguments and calls the virtual member. All instances share _members and the
 * cached delegate fields.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Pelbevio.Sygic
{

	// Metadata.xml XPath class reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']"
	[global::Android.Runtime.Register ("com/pelbevio/sygic/SygicWrapper", DoNotGenerateAcw=true)]
	public class SygicWrapper : global::Java.Lang.Object
	{
		/// <summary>
		/// Holds the Java class reference and the resolved method IDs, keyed by ids such as
		/// "isStarted.()Z". Every invocation below and the JniPeerMembers, ThresholdClass and
		/// ThresholdType overrides read from this one static instance. The type argument ties the
		/// Java class name to this managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/pelbevio/sygic/SygicWrapper", typeof (SygicWrapper));

		/// <summary>
		/// Returns the raw JNI handle of the Java class held by _members. The `new` modifier hides
		/// the base class member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Convention is to match managed declaring type name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get { return _members; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. The transfer value says
		/// whether this wrapper takes over the incoming reference. Java.Lang.Object.GetObject uses
		/// this path when Java hands an instance to managed code.
		/// </summary>
		protected SygicWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Each cb_ field caches the delegate for one Java method. A field stays null until its
		/// Get...Handler runs, and from then on the same delegate is returned.
		/// </summary>
		static Delegate cb_isStarted;
		static Delegate cb_checkConnect;
		static Delegate cb_init_Landroid_content_Context_;
		static Delegate cb_sendRoute_Ljava_lang_String_arrayF;
		static Delegate cb_sendSingleStation_Ljava_lang_String_FF;
		static Delegate cb_sendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		static Delegate cb_setLoadRestrictions_I;
		static Delegate cb_setTruckParameters_IIIII;
		static Delegate cb_startSygic_Z;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on IsStarted. The runtime asks for it when it binds the
		/// native isStarted of a managed subclass. JNINativeWrapper.CreateDelegate wraps
		/// n_IsStarted, so the call crosses the JNI boundary through the runtime's wrapper.
		/// </summary>
		static Delegate GetIsStartedHandler ()
		{
			if (cb_isStarted == null)
				cb_isStarted = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsStarted);
			return cb_isStarted;
		}

		/// <summary>
		/// Runs when Java calls isStarted on an object backed by a managed instance. DoNotTransfer
		/// looks up the managed peer without taking ownership of native__this, which still belongs
		/// to the JNI caller. The virtual getter then returns whatever the override returns.
		/// </summary>
		static bool n_IsStarted (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsStarted;
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetCheckConnectHandler ()
		{
			if (cb_checkConnect == null)
				cb_checkConnect = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CheckConnect);
			return cb_checkConnect;
		}

		static void n_CheckConnect (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the managed peer the same way as n_IsStarted, then dispatches to the
			// virtual CheckConnect so an override runs.
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.CheckConnect ();
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetInit_Landroid_content_Context_Handler ()
		{
			if (cb_init_Landroid_content_Context_ == null)
				cb_init_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Init_Landroid_content_Context_);
			return cb_init_Landroid_content_Context_;
		}

		static void n_Init_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The context handle is turned into its managed wrapper without taking ownership, just
			// as the instance handle is.
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			__this.Init (context);
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetSendRoute_Ljava_lang_String_arrayFHandler ()
		{
			if (cb_sendRoute_Ljava_lang_String_arrayF == null)
				cb_sendRoute_Ljava_lang_String_arrayF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SendRoute_Ljava_lang_String_arrayF);
			return cb_sendRoute_Ljava_lang_String_arrayF;
		}

		static void n_SendRoute_Ljava_lang_String_arrayF (IntPtr jnienv, IntPtr native__this, IntPtr native_name, IntPtr native_points)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Java string is copied into a managed string; the Java float[] is copied into a
			// new managed array.
			string name = global::Android.Runtime.JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			float[] points = (float[]) global::Android.Runtime.JNIEnv.GetArray (native_points, JniHandleOwnership.DoNotTransfer, typeof (float));
			__this.SendRoute (name, points);
			// After the override returns, the managed array is copied back into the Java array, so
			// in-place edits made by the override reach the Java caller. For example, if Java
			// passed 4 floats and the override changed points[0], Java sees the new points[0]. The
			// copy is skipped when GetArray produced null.
			if (points != null)
				global::Android.Runtime.JNIEnv.CopyArray (points, native_points);
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetSendSingleStation_Ljava_lang_String_FFHandler ()
		{
			if (cb_sendSingleStation_Ljava_lang_String_FF == null)
				cb_sendSingleStation_Ljava_lang_String_FF = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, float, float>) n_SendSingleStation_Ljava_lang_String_FF);
			return cb_sendSingleStation_Ljava_lang_String_FF;
		}

		/// <summary>
		/// The two float coordinates arrive as JNI primitives and need no conversion; only name has
		/// to be turned into a managed string.
		/// </summary>
		static void n_SendSingleStation_Ljava_lang_String_FF (IntPtr jnienv, IntPtr native__this, IntPtr native_name, float fLat, float fLon)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string name = global::Android.Runtime.JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			__this.SendSingleStation (name, fLat, fLon);
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetSendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_sendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_sendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_SendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_);
			return cb_sendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Handler for the six-string overload of sendSingleStation. Its delegate type has two
		/// IntPtrs for env and this, plus six string handles.
		/// </summary>
		static void n_SendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name, IntPtr native_houseNum, IntPtr native_street, IntPtr native_city, IntPtr native_state, IntPtr native_postal)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Each of the six handles is converted separately, in the order of the Java signature,
			// so each value reaches the matching managed parameter.
			string name = global::Android.Runtime.JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			string houseNum = global::Android.Runtime.JNIEnv.GetString (native_houseNum, JniHandleOwnership.DoNotTransfer);
			string street = global::Android.Runtime.JNIEnv.GetString (native_street, JniHandleOwnership.DoNotTransfer);
			string city = global::Android.Runtime.JNIEnv.GetString (native_city, JniHandleOwnership.DoNotTransfer);
			string state = global::Android.Runtime.JNIEnv.GetString (native_state, JniHandleOwnership.DoNotTransfer);
			string postal = global::Android.Runtime.JNIEnv.GetString (native_postal, JniHandleOwnership.DoNotTransfer);
			__this.SendSingleStation (name, houseNum, street, city, state, postal);
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetSetLoadRestrictions_IHandler ()
		{
			if (cb_setLoadRestrictions_I == null)
				cb_setLoadRestrictions_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetLoadRestrictions_I);
			return cb_setLoadRestrictions_I;
		}

		/// <summary>
		/// The int arrives by value, so only the peer lookup is needed before the virtual call.
		/// </summary>
		static void n_SetLoadRestrictions_I (IntPtr jnienv, IntPtr native__this, int loadRestrictions)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetLoadRestrictions (loadRestrictions);
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetSetTruckParameters_IIIIIHandler ()
		{
			if (cb_setTruckParameters_IIIII == null)
				cb_setTruckParameters_IIIII = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, int, int, int>) n_SetTruckParameters_IIIII);
			return cb_setTruckParameters_IIIII;
		}

		/// <summary>
		/// The five ints are forwarded in signature order: axle, totalLength, overallWeight,
		/// height, width.
		/// </summary>
		static void n_SetTruckParameters_IIIII (IntPtr jnienv, IntPtr native__this, int axle, int totalLength, int overallWeight, int height, int width)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetTruckParameters (axle, totalLength, overallWeight, height, width);
		}
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetStartSygic_ZHandler ()
		{
			if (cb_startSygic_Z == null)
				cb_startSygic_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_StartSygic_Z);
			return cb_startSygic_Z;
		}

		/// <summary>
		/// The JNI boolean arrives as a managed bool and is passed straight to the virtual
		/// StartSygic.
		/// </summary>
		static void n_StartSygic_Z (IntPtr jnienv, IntPtr native__this, bool backgroud)
		{
			global::Com.Pelbevio.Sygic.SygicWrapper __this = global::Java.Lang.Object.GetObject<global::Com.Pelbevio.Sygic.SygicWrapper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.StartSygic (backgroud);
		}
#pragma warning restore 0169

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/constructor[@name='SygicWrapper' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe SygicWrapper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when the Java side created this object first and is attaching
			// its managed peer. Returning here avoids creating a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			// Passing GetType() rather than typeof(SygicWrapper) means a managed subclass gets an
			// instance of its own Java type.
			var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// The wrapper takes over the new local reference. This must happen before
			// FinishCreateInstance, which runs the "()V" constructor against this handle.
			SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='isStarted' and count(parameter)=0]"
		public virtual unsafe bool IsStarted {
			[Register ("isStarted", "()Z", "GetIsStartedHandler")]
			get {
				// The id has the form "name.signature" and must match the Register signature.
				// _members uses it to look up and cache the Java method ID.
				const string __id = "isStarted.()Z";
				try {
					// Passes null as the argument pointer because isStarted takes no parameters.
					// InvokeVirtualBooleanMethod returns the Java boolean as a managed bool.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='checkConnect' and count(parameter)=0]"
		[Register ("checkConnect", "()V", "GetCheckConnectHandler")]
		public virtual unsafe void CheckConnect ()
		{
			const string __id = "checkConnect.()V";
			try {
				// Calls the Java checkConnect with no arguments and no return value. The empty
				// finally has nothing to release because no local references were created.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='init' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("init", "(Landroid/content/Context;)V", "GetInit_Landroid_content_Context_Handler")]
		public virtual unsafe void Init (global::Android.Content.Context? context)
		{
			const string __id = "init.(Landroid/content/Context;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context becomes IntPtr.Zero, so Java receives null; otherwise the
				// existing handle of the Java object is passed as it is.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The argument array holds only a raw handle. Keeping context reachable until here
				// stops it from being collected, and its handle released, while the Java call is
				// still running.
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='sendRoute' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='float[]']]"
		[Register ("sendRoute", "(Ljava/lang/String;[F)V", "GetSendRoute_Ljava_lang_String_arrayFHandler")]
		public virtual unsafe void SendRoute (string? name, float[]? points)
		{
			const string __id = "sendRoute.(Ljava/lang/String;[F)V";
			// NewString creates a JNI local reference for name; it is released in the finally
			// block.
			IntPtr native_name = Android.Runtime.JNIEnv.NewString (name);
			// NewArray copies the managed floats into a new Java float[], so Java works on a copy
			// rather than on managed memory.
			IntPtr native_points = Android.Runtime.JNIEnv.NewArray (points);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_name);
				__args [1] = new JniArgumentValue (native_points);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The string local reference is deleted whether or not the call throws.
				Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
				// When points was given, Java's array is copied back into it, so changes Java made
				// in place are visible to the caller. For example, a 6-element array goes out, and
				// after the call all 6 of Java's values overwrite points. Only then is the Java
				// array's local reference released.
				if (points != null) {
					Android.Runtime.JNIEnv.CopyArray (native_points, points);
					Android.Runtime.JNIEnv.DeleteLocalRef (native_points);
				}
				// Keeps the managed array reachable until the copy-back has finished.
				GC.KeepAlive (points);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='sendSingleStation' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[Register ("sendSingleStation", "(Ljava/lang/String;FF)V", "GetSendSingleStation_Ljava_lang_String_FFHandler")]
		public virtual unsafe void SendSingleStation (string? name, float fLat, float fLon)
		{
			const string __id = "sendSingleStation.(Ljava/lang/String;FF)V";
			// Only name needs a local reference; the two floats go into the argument array by
			// value.
			IntPtr native_name = Android.Runtime.JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_name);
				__args [1] = new JniArgumentValue (fLat);
				__args [2] = new JniArgumentValue (fLon);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Releases the single local reference made for name, even when the Java call
				// throws.
				Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='sendSingleStation' and (count(parameter)=6 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String'] and parameter[6][@type='java.lang.String'])]"
		[Register ("sendSingleStation", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "GetSendSingleStation_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SendSingleStation (string? name, string? houseNum, string? street, string? city, string? state, string? postal)
		{
			const string __id = "sendSingleStation.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";
			// All six local references are created before the try, so the finally block releases
			// every one of them. Releasing them keeps the JNI local reference table from growing
			// when this method is called many times.
			IntPtr native_name = Android.Runtime.JNIEnv.NewString (name);
			IntPtr native_houseNum = Android.Runtime.JNIEnv.NewString (houseNum);
			IntPtr native_street = Android.Runtime.JNIEnv.NewString (street);
			IntPtr native_city = Android.Runtime.JNIEnv.NewString (city);
			IntPtr native_state = Android.Runtime.JNIEnv.NewString (state);
			IntPtr native_postal = Android.Runtime.JNIEnv.NewString (postal);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				// The argument order must follow the Java signature; putting street and city the
				// other way round would compile but send each value to the wrong Java parameter.
				__args [0] = new JniArgumentValue (native_name);
				__args [1] = new JniArgumentValue (native_houseNum);
				__args [2] = new JniArgumentValue (native_street);
				__args [3] = new JniArgumentValue (native_city);
				__args [4] = new JniArgumentValue (native_state);
				__args [5] = new JniArgumentValue (native_postal);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// One DeleteLocalRef for each NewString above.
				Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
				Android.Runtime.JNIEnv.DeleteLocalRef (native_houseNum);
				Android.Runtime.JNIEnv.DeleteLocalRef (native_street);
				Android.Runtime.JNIEnv.DeleteLocalRef (native_city);
				Android.Runtime.JNIEnv.DeleteLocalRef (native_state);
				Android.Runtime.JNIEnv.DeleteLocalRef (native_postal);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='setLoadRestrictions' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setLoadRestrictions", "(I)V", "GetSetLoadRestrictions_IHandler")]
		public virtual unsafe void SetLoadRestrictions (int loadRestrictions)
		{
			const string __id = "setLoadRestrictions.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// An int is a JNI primitive, so there is nothing to free and the finally block
				// stays empty.
				__args [0] = new JniArgumentValue (loadRestrictions);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='setTruckParameters' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int'] and parameter[5][@type='int']]"
		[Register ("setTruckParameters", "(IIIII)V", "GetSetTruckParameters_IIIIIHandler")]
		public virtual unsafe void SetTruckParameters (int axle, int totalLength, int overallWeight, int height, int width)
		{
			const string __id = "setTruckParameters.(IIIII)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				// Slot order must match (IIIII). Since all five are ints, swapping for example
				// height and width compiles but hands Java the wrong values.
				__args [0] = new JniArgumentValue (axle);
				__args [1] = new JniArgumentValue (totalLength);
				__args [2] = new JniArgumentValue (overallWeight);
				__args [3] = new JniArgumentValue (height);
				__args [4] = new JniArgumentValue (width);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.pelbevio.sygic']/class[@name='SygicWrapper']/method[@name='startSygic' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("startSygic", "(Z)V", "GetStartSygic_ZHandler")]
		public virtual unsafe void StartSygic (bool background)
		{
			const string __id = "startSygic.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The managed bool is passed as a JNI boolean; no local reference is involved.
				__args [0] = new JniArgumentValue (background);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
	}
}
