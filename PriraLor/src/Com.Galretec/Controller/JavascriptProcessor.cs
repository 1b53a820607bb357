/*
 * Lets managed code use a Java class that extends android.os.Handler, in both directions. Each
 * public or protected method packs its arguments into JNI values and calls the Java method with
 * the same signature through the shared _members table. Each static n_* method is the way in from
 * Java: when a managed subclass overrides a method, the matching Get*Handler connector creates and
 * caches a delegate to the n_* method, which forwards to the override. String arguments become
 * short-lived Java local references that are freed in finally blocks. Object arguments pass their
 * raw handles and are kept alive with GC.KeepAlive until the call returns. The nested listener
 * interface has two managed sides: an invoker that calls a Java implementation through a cached
 * method ID, and an implementor whose Java callback raises a managed EventHandler.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Com.Galretec.Controller
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']"
	[global::Android.Runtime.Register ("com/galretec/controller/JavascriptProcessor", DoNotGenerateAcw=true)]
	public class JavascriptProcessor : global::Android.OS.Handler
	{
		/// <summary>
		/// Cached JNI callback delegates, one per bound Java method signature. Each stays null
		/// until its Get*Handler connector first runs, and is then reused for every later
		/// registration. The suffix after cb_ spells the Java parameter types, so cb_a belongs to
		/// a() and cb_a_Z to a(boolean).
		/// </summary>
		static Delegate cb_a;
		static Delegate cb_a_Z;
		static Delegate cb_a_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_;
		static Delegate cb_a_Ljava_lang_String_;
		static Delegate cb_a_Ljava_lang_String_Ljava_lang_String_;
		static Delegate cb_a_Lorg_json_JSONObject_;
		static Delegate cb_b;
		static Delegate cb_b_Ljava_lang_String_;
		static Delegate cb_c;
		static Delegate cb_c_Ljava_lang_String_;
		static Delegate cb_d;
		static Delegate cb_d_Ljava_lang_String_;
		static Delegate cb_e;
		static Delegate cb_e_Ljava_lang_String_;
		static Delegate cb_f;
		static Delegate cb_g;
		static Delegate cb_h;

		/// <summary>
		/// Single peer-member table for the Java class named here. Every instance call below looks
		/// up its Java method by the "name.signature" key passed to it, so each key must match the
		/// Java method exactly or the lookup fails at run time.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galretec/controller/JavascriptProcessor", typeof (JavascriptProcessor));

		/// <summary>
		/// Raw JNI handle of the Java class, read from the same peer table rather than held as a
		/// separate reference.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType describe the bound Java class and this managed type.
		/// The invoke helpers compare the instance's runtime type against them to choose between a
		/// virtual and a non-virtual Java call. This way a managed subclass whose override calls
		/// the base method reaches the Java implementation instead of calling back into itself.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an already existing Java instance; the runtime uses it when a Java object of this
		/// class first reaches managed code, and transfer says whether the wrapper takes over the
		/// given reference.
		/// </summary>
		protected JavascriptProcessor (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/constructor[@name='JavascriptProcessor' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe JavascriptProcessor (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle here means the Java object already exists, for example when Java
			// constructed a managed subclass and the runtime attached the handle before running
			// this constructor. Creating a second Java instance must then be skipped.
			if (Handle != IntPtr.Zero)
				return;

			// One JNI argument slot for the Context parameter, allocated on the stack so nothing
			// needs freeing afterwards.
			global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// A null context is passed as a null Java reference rather than failing here.
			args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			// Passing GetType() rather than the declared type lets a managed subclass be created
			// as its own Java class, so that Java-side calls to its overridden methods reach the
			// subclass.
			var reference = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), args);
			// The handle is attached before FinishCreateInstance runs the Java constructor,
			// because that constructor may call overridable methods that need to find this managed
			// peer. TransferLocalRef makes the wrapper the owner of the returned local reference.
			SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, args);
			// Only the raw handle of context was passed, so this keeps the managed wrapper, and
			// with it the Java reference, from being collected before the constructor call has
			// finished.
			GC.KeepAlive (context);
		}

		/// <summary>
		/// Connector named in the Register attribute of A(). The runtime calls it by name when a
		/// managed subclass overrides A, and the returned delegate becomes the native body of the
		/// Java method a()V. The same lazy create-once pattern is used by every Get*Handler below.
		/// </summary>
		static Delegate GetAHandler ()
		{
			if (cb_a == null)
				cb_a = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_A);
			return cb_a;
		}

		/// <summary>
		/// Entry point from Java: resolves the managed peer for the Java this reference without
		/// taking ownership of it, then makes a virtual call, which lands in the subclass override.
		/// </summary>
		static void n_A (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.A ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='a' and count(parameter)=0]"
		[global::Android.Runtime.Register ("a", "()V", "GetAHandler")]
		public unsafe virtual void A ()
		{
			// A method without parameters gets a null argument array; the key "a.()V" selects the
			// no-argument overload among the six Java methods named a.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("a.()V", this, null);
		}

		static Delegate GetA_ZHandler ()
		{
			if (cb_a_Z == null)
				cb_a_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_A_Z);
			return cb_a_Z;
		}

		/// <summary>
		/// Java passes the boolean already converted to a managed bool, so no handle lookup is
		/// needed for the argument.
		/// </summary>
		static void n_A_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.A (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='a' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[global::Android.Runtime.Register ("a", "(Z)V", "GetA_ZHandler")]
		public unsafe virtual void A (bool p0)
		{
			global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// The bool is stored as a JNI boolean, so true and false arrive in Java unchanged.
			args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("a.(Z)V", this, args);
		}

		static Delegate GetA_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_Handler ()
		{
			if (cb_a_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_ == null)
				cb_a_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_A_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_);
			return cb_a_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_;
		}

		static void n_A_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The listener is resolved through the interface type; when the Java object has no
			// managed peer yet, the runtime wraps it in the invoker type named on the interface.
			var listener = global::Java.Lang.Object.GetObject<IOnJavascriptReadyListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			processor.A (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='a' and count(parameter)=1 and parameter[1][@type='com.galretec.controller.JavascriptProcessor.OnJavascriptReadyListener']]"
		[global::Android.Runtime.Register ("a", "(Lcom/galretec/controller/JavascriptProcessor$OnJavascriptReadyListener;)V", "GetA_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_Handler")]
		public unsafe virtual void A (global::Com.Galretec.Controller.JavascriptProcessor.IOnJavascriptReadyListener p0)
		{
			global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// The raw handle is read from the managed wrapper and a null listener becomes a null
			// Java reference; because only the handle travels, p0 is kept alive below until the
			// call returns.
			args [0] = new global::Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("a.(Lcom/galretec/controller/JavascriptProcessor$OnJavascriptReadyListener;)V", this, args);
			GC.KeepAlive (p0);
		}

		static Delegate GetA_Ljava_lang_String_Handler ()
		{
			if (cb_a_Ljava_lang_String_ == null)
				cb_a_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_A_Ljava_lang_String_);
			return cb_a_Ljava_lang_String_;
		}

		static void n_A_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer leaves the Java string's local reference to the JNI frame that owns
			// it; the managed string is a separate copy.
			string value = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			processor.A (value);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='a' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("a", "(Ljava/lang/String;)V", "GetA_Ljava_lang_String_Handler")]
		public unsafe virtual void A (string p0)
		{
			// NewString creates a Java string as a local reference owned by this method, which
			// must be released once the call is done.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
				args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("a.(Ljava/lang/String;)V", this, args);
			} finally {
				// Freeing in finally releases the reference even when the Java call throws. Local
				// reference slots are limited, so leaking one per call could fill the table when
				// this runs in a loop without returning to Java.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate GetA_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_a_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_a_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_A_Ljava_lang_String_Ljava_lang_String_);
			return cb_a_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_A_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The two strings are read in parameter order, so first and second keep the Java
			// argument order when forwarded.
			string first = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string second = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			processor.A (first, second);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='a' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("a", "(Ljava/lang/String;Ljava/lang/String;)V", "GetA_Ljava_lang_String_Ljava_lang_String_Handler")]
		public unsafe virtual void A (string p0, string p1)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Argument order in the array matches the Java signature: args[0] is the first
				// String parameter and args[1] the second.
				global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [2];
				args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("a.(Ljava/lang/String;Ljava/lang/String;)V", this, args);
			} finally {
				// Both local references are released after the call has returned or thrown.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static Delegate GetA_Lorg_json_JSONObject_Handler ()
		{
			if (cb_a_Lorg_json_JSONObject_ == null)
				cb_a_Lorg_json_JSONObject_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_A_Lorg_json_JSONObject_);
			return cb_a_Lorg_json_JSONObject_;
		}

		static void n_A_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The JSON argument is wrapped as an org.json.JSONObject peer, reusing an existing
			// managed wrapper for the same Java object when one exists.
			var json = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_p0, JniHandleOwnership.DoNotTransfer);
			processor.A (json);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='a' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
		[global::Android.Runtime.Register ("a", "(Lorg/json/JSONObject;)V", "GetA_Lorg_json_JSONObject_Handler")]
		public unsafe virtual void A (global::Org.Json.JSONObject p0)
		{
			global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// Same handle-passing rule as the listener overload: a null JSONObject becomes a null
			// Java reference, and GC.KeepAlive below holds p0 until the call completes.
			args [0] = new global::Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("a.(Lorg/json/JSONObject;)V", this, args);
			GC.KeepAlive (p0);
		}

		static Delegate GetBHandler ()
		{
			// b()Z returns a value, so this connector builds a Func delegate where the void
			// methods use Action.
			if (cb_b == null)
				cb_b = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_B);
			return cb_b;
		}

		static bool n_B (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The override's bool is returned to Java as the JNI boolean result of b()Z.
			return processor.B ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='b' and count(parameter)=0]"
		[global::Android.Runtime.Register ("b", "()Z", "GetBHandler")]
		public unsafe virtual bool B ()
		{
			// The boolean result of the Java method comes back directly from the invoke helper
			// with no conversion step.
			return _members.InstanceMethods.InvokeVirtualBooleanMethod ("b.()Z", this, null);
		}

		static Delegate GetB_Ljava_lang_String_Handler ()
		{
			if (cb_b_Ljava_lang_String_ == null)
				cb_b_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_B_Ljava_lang_String_);
			return cb_b_Ljava_lang_String_;
		}

		static void n_B_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string value = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Unlike b(), this overload has no result, so whatever the override does, nothing is
			// returned to Java.
			processor.B (value);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='b' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("b", "(Ljava/lang/String;)V", "GetB_Ljava_lang_String_Handler")]
		public unsafe virtual void B (string p0)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
				args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("b.(Ljava/lang/String;)V", this, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate GetCHandler ()
		{
			if (cb_c == null)
				cb_c = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_C);
			return cb_c;
		}

		static void n_C (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.C ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='c' and count(parameter)=0]"
		[global::Android.Runtime.Register ("c", "()V", "GetCHandler")]
		protected unsafe virtual void C ()
		{
			// C() is protected, so managed callers outside subclasses cannot reach it, while Java
			// can still call c()V and have it forwarded through n_C to a managed override.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("c.()V", this, null);
		}

		static Delegate GetC_Ljava_lang_String_Handler ()
		{
			if (cb_c_Ljava_lang_String_ == null)
				cb_c_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_C_Ljava_lang_String_);
			return cb_c_Ljava_lang_String_;
		}

		static void n_C_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string value = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			processor.C (value);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='c' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("c", "(Ljava/lang/String;)V", "GetC_Ljava_lang_String_Handler")]
		public unsafe virtual void C (string p0)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
				args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("c.(Ljava/lang/String;)V", this, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate GetDHandler ()
		{
			if (cb_d == null)
				cb_d = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_D);
			return cb_d;
		}

		static void n_D (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.D ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='d' and count(parameter)=0]"
		[global::Android.Runtime.Register ("d", "()V", "GetDHandler")]
		public unsafe virtual void D ()
		{
			// Same no-argument pattern as A(): a null argument array and no local references to
			// release.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("d.()V", this, null);
		}

		static Delegate GetD_Ljava_lang_String_Handler ()
		{
			if (cb_d_Ljava_lang_String_ == null)
				cb_d_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_D_Ljava_lang_String_);
			return cb_d_Ljava_lang_String_;
		}

		static void n_D_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string value = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			processor.D (value);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='d' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("d", "(Ljava/lang/String;)V", "GetD_Ljava_lang_String_Handler")]
		public unsafe virtual void D (string p0)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
				args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("d.(Ljava/lang/String;)V", this, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate GetEHandler ()
		{
			if (cb_e == null)
				cb_e = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_E);
			return cb_e;
		}

		static void n_E (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.E ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='e' and count(parameter)=0]"
		[global::Android.Runtime.Register ("e", "()V", "GetEHandler")]
		public unsafe virtual void E ()
		{
			_members.InstanceMethods.InvokeVirtualVoidMethod ("e.()V", this, null);
		}

		static Delegate GetE_Ljava_lang_String_Handler ()
		{
			if (cb_e_Ljava_lang_String_ == null)
				cb_e_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_E_Ljava_lang_String_);
			return cb_e_Ljava_lang_String_;
		}

		static void n_E_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string value = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			processor.E (value);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='e' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("e", "(Ljava/lang/String;)V", "GetE_Ljava_lang_String_Handler")]
		public unsafe virtual void E (string p0)
		{
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				global::Java.Interop.JniArgumentValue* args = stackalloc global::Java.Interop.JniArgumentValue [1];
				args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				// Like the other string overloads, the key carries the full Java signature, so
				// e(String) and e() never share a cached method ID.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("e.(Ljava/lang/String;)V", this, args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// F, G and H have only no-argument forms, so each has one connector, one callback and one
		/// wrapper, with nothing to marshal.
		/// </summary>
		static Delegate GetFHandler ()
		{
			if (cb_f == null)
				cb_f = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_F);
			return cb_f;
		}

		static void n_F (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.F ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='f' and count(parameter)=0]"
		[global::Android.Runtime.Register ("f", "()V", "GetFHandler")]
		public unsafe virtual void F ()
		{
			_members.InstanceMethods.InvokeVirtualVoidMethod ("f.()V", this, null);
		}

		static Delegate GetGHandler ()
		{
			if (cb_g == null)
				cb_g = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_G);
			return cb_g;
		}

		static void n_G (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.G ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='g' and count(parameter)=0]"
		[global::Android.Runtime.Register ("g", "()V", "GetGHandler")]
		public unsafe virtual void G ()
		{
			_members.InstanceMethods.InvokeVirtualVoidMethod ("g.()V", this, null);
		}

		static Delegate GetHHandler ()
		{
			if (cb_h == null)
				cb_h = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_H);
			return cb_h;
		}

		static void n_H (IntPtr jnienv, IntPtr native__this)
		{
			var processor = global::Java.Lang.Object.GetObject<JavascriptProcessor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			processor.H ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/method[@name='h' and count(parameter)=0]"
		[global::Android.Runtime.Register ("h", "()V", "GetHHandler")]
		public unsafe virtual void H ()
		{
			// Last bound method; like the others, it depends on the Handle set by a constructor,
			// so it cannot be used on an instance whose Java object was never created.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("h.()V", this, null);
		}

		/// <summary>
		/// Managed view of a Java object that implements OnJavascriptReadyListener but has no
		/// managed peer. The interface's Register attribute names this type, so the runtime builds
		/// one when such an object reaches managed code, for example as the argument of
		/// n_A_Lcom_galretec_controller_JavascriptProcessor_OnJavascriptReadyListener_.
		/// </summary>
		[global::Android.Runtime.Register ("com/galretec/controller/JavascriptProcessor$OnJavascriptReadyListener", DoNotGenerateAcw=true)]
		internal class IOnJavascriptReadyListenerInvoker : global::Java.Lang.Object, IOnJavascriptReadyListener
		{
			/// <summary>
			/// Peer table for the interface type itself; its class handle is what Validate checks
			/// instances against.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galretec/controller/JavascriptProcessor$OnJavascriptReadyListener", typeof (IOnJavascriptReadyListenerInvoker));

			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Global reference to the concrete Java class of the wrapped object, created in the
			/// constructor and released in Dispose. It is kept per instance because different
			/// implementations of the interface have different classes.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the concrete class rather than the interface, since method IDs for this
			/// instance are looked up on that class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Static factory for the runtime; it returns an existing managed peer for the handle
			/// when there is one, so it does not always create a new invoker.
			/// </summary>
			public static IOnJavascriptReadyListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnJavascriptReadyListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor through the constructor initializer, so a handle of
			/// the wrong Java type is rejected before any wrapper state exists. The message names
			/// both the object's actual Java class and the expected interface.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.galretec.controller.JavascriptProcessor.OnJavascriptReadyListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// The global class reference is deleted at most once: clearing class_ref
				// afterwards makes a second Dispose skip it, and the base class then releases the
				// object handle.
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnJavascriptReadyListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, which becomes invalid once the current
				// native frame returns.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				// The class reference is promoted to a global reference so it stays valid for the
				// whole lifetime of the invoker.
				class_ref = JNIEnv.NewGlobalRef (local_ref);
				// The local reference is dropped right after promotion, since only the global one
				// is used from here on.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Callback delegate for when Java calls onJavascriptReady on an object whose managed
			/// side implements the interface; the Register attribute on the interface method points
			/// to GetOnJavascriptReadyHandler in this type.
			/// </summary>
			static Delegate cb_onJavascriptReady;

			static Delegate GetOnJavascriptReadyHandler ()
			{
				if (cb_onJavascriptReady == null)
					cb_onJavascriptReady = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnJavascriptReady);
				return cb_onJavascriptReady;
			}

			static void n_OnJavascriptReady (IntPtr jnienv, IntPtr native__this)
			{
				// The managed peer is resolved through the interface, so the call lands in
				// whichever managed class implements it, such as the implementor below.
				var listener = global::Java.Lang.Object.GetObject<IOnJavascriptReadyListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				listener.OnJavascriptReady ();
			}

			/// <summary>
			/// Method ID for onJavascriptReady, looked up on first use and cached per instance;
			/// IntPtr.Zero means it has not been looked up yet.
			/// </summary>
			IntPtr id_onJavascriptReady;

			public void OnJavascriptReady ()
			{
				if (id_onJavascriptReady == IntPtr.Zero)
					id_onJavascriptReady = JNIEnv.GetMethodID (class_ref, "onJavascriptReady", "()V");
				// CallVoidMethod dispatches virtually on the Java object, so the implementation in
				// its concrete class runs.
				JNIEnv.CallVoidMethod (Handle, id_onJavascriptReady);
			}
		}

		/// <summary>
		/// Java-side object whose onJavascriptReady forwards to managed code, letting a plain
		/// EventHandler act as the listener; the Java class it is registered under is the one
		/// created in its constructor.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/galretec/controller/JavascriptProcessor_OnJavascriptReadyListenerImplementor")]
		internal sealed class IOnJavascriptReadyListenerImplementor : global::Java.Lang.Object, IOnJavascriptReadyListener
		{
			/// <summary>
			/// Passed as the sender argument of every raised event; set once in the constructor.
			/// </summary>
			object sender;

			/// <summary>
			/// Combined event handlers. It may be null, in which case OnJavascriptReady does
			/// nothing.
			/// </summary>
			public EventHandler Handler;

			public IOnJavascriptReadyListenerImplementor (object sender)
				: base (JNIEnv.StartCreateInstance ("mono/com/galretec/controller/JavascriptProcessor_OnJavascriptReadyListenerImplementor", "()V", Array.Empty<JValue> ()), JniHandleOwnership.TransferLocalRef)
			{
				// The Java object is created in two steps with the no-argument constructor, as in
				// the JavascriptProcessor constructor: the base call attaches the handle, then the
				// Java constructor runs.
				JNIEnv.FinishCreateInstance (Handle, "()V", Array.Empty<JValue> ());
				this.sender = sender;
			}

			public void OnJavascriptReady ()
			{
				// Copying to a local means a handler removed on another thread between the null
				// check and the call cannot cause a NullReferenceException; each event gets a
				// fresh EventArgs.
				var handler = Handler;
				if (handler != null)
					handler (sender, new EventArgs ());
			}

			/// <summary>
			/// Reports true when no handler remains, which is when the implementor would raise
			/// nothing; value itself must not be null.
			/// </summary>
			internal static bool __IsEmpty (IOnJavascriptReadyListenerImplementor value)
			{
				return value.Handler == null;
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/interface[@name='OnJavascriptReadyListener']"
		[global::Android.Runtime.Register ("com/galretec/controller/JavascriptProcessor$OnJavascriptReadyListener", "", "Com.Galretec.Controller.JavascriptProcessor/IOnJavascriptReadyListenerInvoker")]
		public interface IOnJavascriptReadyListener : IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable
		{

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.controller']/class[@name='JavascriptProcessor']/interface[@name='OnJavascriptReadyListener']/method[@name='onJavascriptReady' and count(parameter)=0]"
			[global::Android.Runtime.Register ("onJavascriptReady", "()V", "GetOnJavascriptReadyHandler:Com.Galretec.Controller.JavascriptProcessor/IOnJavascriptReadyListenerInvoker, PriraLor")]
			void OnJavascriptReady ();

		}
	}
}
