/*
 * Wraps a Java class whose methods each take a string, some with one extra object or an object
 * array, and return nothing: three pairs of overloads plus one array method. Each managed call
 * turns the string into a new Java string local reference, packs the arguments into a stack array,
 * invokes the Java method through _members, and deletes the local reference in finally so it is
 * freed even when the call throws. For calls from Java, delegates built on first request feed n_
 * methods that read the JNI references without taking ownership and call the virtual managed
 * method, so a managed subclass can override it. The array method copies elements back after the
 * call in each direction.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Tracker
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']"
    [global::Android.Runtime.Register("com/galretec/tracker/Tracker", DoNotGenerateAcw = true)]
    public class Tracker : global::Java.Lang.Object
    {
        /// <summary>
        /// Cached delegate for the one-string overload; it stays null until the first request and
        /// is reused afterward.
        /// </summary>
        static Delegate cb_trackConversion_Ljava_lang_String_;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of TrackConversion(string); two overloads share one Java
        /// name, so each has its own handler keyed by signature.
        /// </summary>
        static Delegate GetTrackConversion_Ljava_lang_String_Handler()
        {
            if (cb_trackConversion_Ljava_lang_String_ == null)
                cb_trackConversion_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_TrackConversion_Ljava_lang_String_);
            return cb_trackConversion_Ljava_lang_String_;
        }

        /// <summary>
        /// Entry point from Java; the string is copied into a managed string and the reference
        /// stays with the caller.
        /// </summary>
        static void n_TrackConversion_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_conversion)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string conversion = JNIEnv.GetString (native_conversion, JniHandleOwnership.DoNotTransfer);
            __this.TrackConversion (conversion);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the string-and-object overload, built once on request.
        /// </summary>
        static Delegate cb_trackConversion_Ljava_lang_String_Ljava_lang_Object_;
#pragma warning disable 0169
        static Delegate GetTrackConversion_Ljava_lang_String_Ljava_lang_Object_Handler()
        {
            if (cb_trackConversion_Ljava_lang_String_Ljava_lang_Object_ == null)
                cb_trackConversion_Ljava_lang_String_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, IntPtr>)n_TrackConversion_Ljava_lang_String_Ljava_lang_Object_);
            return cb_trackConversion_Ljava_lang_String_Ljava_lang_Object_;
        }

        /// <summary>
        /// Reads both arguments with DoNotTransfer, so neither reference is released here; data
        /// arrives as its managed peer object.
        /// </summary>
        static void n_TrackConversion_Ljava_lang_String_Ljava_lang_Object_(IntPtr jnienv, IntPtr native__this, IntPtr native_conversion, IntPtr native_data)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string conversion = JNIEnv.GetString (native_conversion, JniHandleOwnership.DoNotTransfer);
            global::Java.Lang.Object data = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_data, JniHandleOwnership.DoNotTransfer);
            __this.TrackConversion (conversion, data);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the array method, built once on request.
        /// </summary>
        static Delegate cb_trackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_;
#pragma warning disable 0169
        static Delegate GetTrackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_Handler()
        {
            if (cb_trackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_ == null)
                cb_trackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, IntPtr>)n_TrackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_);
            return cb_trackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_;
        }

        /// <summary>
        /// Entry point from Java for the array method; the Java array is read into a managed Object
        /// array before the call.
        /// </summary>
        static void n_TrackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_(IntPtr jnienv, IntPtr native__this, IntPtr native_methodName, IntPtr native_data)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string methodName = JNIEnv.GetString (native_methodName, JniHandleOwnership.DoNotTransfer);
            global::Java.Lang.Object[] data = (global::Java.Lang.Object[]) JNIEnv.GetArray (native_data, JniHandleOwnership.DoNotTransfer, typeof (global::Java.Lang.Object));
            __this.TrackCustomMethod (methodName, data);
            // Copies the managed elements back into the Java array, so changes an override makes
            // to the array reach the Java caller; skipped when no array was read.
            if (data != null)
                JNIEnv.CopyArray (data, native_data);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the one-string event overload, built once on request.
        /// </summary>
        static Delegate cb_trackEvent_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetTrackEvent_Ljava_lang_String_Handler()
        {
            if (cb_trackEvent_Ljava_lang_String_ == null)
                cb_trackEvent_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_TrackEvent_Ljava_lang_String_);
            return cb_trackEvent_Ljava_lang_String_;
        }

        /// <summary>
        /// Converts the Java string to a managed string and forwards it to the virtual method.
        /// </summary>
        static void n_TrackEvent_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_e)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string e = JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
            __this.TrackEvent (e);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the event overload with an extra object, built once on request.
        /// </summary>
        static Delegate cb_trackEvent_Ljava_lang_String_Ljava_lang_Object_;
#pragma warning disable 0169
        static Delegate GetTrackEvent_Ljava_lang_String_Ljava_lang_Object_Handler()
        {
            if (cb_trackEvent_Ljava_lang_String_Ljava_lang_Object_ == null)
                cb_trackEvent_Ljava_lang_String_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, IntPtr>)n_TrackEvent_Ljava_lang_String_Ljava_lang_Object_);
            return cb_trackEvent_Ljava_lang_String_Ljava_lang_Object_;
        }

        /// <summary>
        /// Both arguments are read with DoNotTransfer, leaving the references with the Java caller.
        /// </summary>
        static void n_TrackEvent_Ljava_lang_String_Ljava_lang_Object_(IntPtr jnienv, IntPtr native__this, IntPtr native_e, IntPtr native_data)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string e = JNIEnv.GetString (native_e, JniHandleOwnership.DoNotTransfer);
            global::Java.Lang.Object data = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_data, JniHandleOwnership.DoNotTransfer);
            __this.TrackEvent (e, data);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the one-string page overload, built once on request.
        /// </summary>
        static Delegate cb_trackPageView_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetTrackPageView_Ljava_lang_String_Handler()
        {
            if (cb_trackPageView_Ljava_lang_String_ == null)
                cb_trackPageView_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_TrackPageView_Ljava_lang_String_);
            return cb_trackPageView_Ljava_lang_String_;
        }

        /// <summary>
        /// Converts the Java string and forwards it to the virtual method, which a subclass may
        /// override.
        /// </summary>
        static void n_TrackPageView_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_page)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string page = JNIEnv.GetString (native_page, JniHandleOwnership.DoNotTransfer);
            __this.TrackPageView (page);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the page overload with an extra object, built once on request.
        /// </summary>
        static Delegate cb_trackPageView_Ljava_lang_String_Ljava_lang_Object_;
#pragma warning disable 0169
        static Delegate GetTrackPageView_Ljava_lang_String_Ljava_lang_Object_Handler()
        {
            if (cb_trackPageView_Ljava_lang_String_Ljava_lang_Object_ == null)
                cb_trackPageView_Ljava_lang_String_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, IntPtr>)n_TrackPageView_Ljava_lang_String_Ljava_lang_Object_);
            return cb_trackPageView_Ljava_lang_String_Ljava_lang_Object_;
        }

        /// <summary>
        /// Same conversion as the event overload with an object, forwarding to the page method
        /// instead.
        /// </summary>
        static void n_TrackPageView_Ljava_lang_String_Ljava_lang_Object_(IntPtr jnienv, IntPtr native__this, IntPtr native_page, IntPtr native_data)
        {
            global::Com.Galretec.Tracker.Tracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Tracker.Tracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string page = JNIEnv.GetString (native_page, JniHandleOwnership.DoNotTransfer);
            global::Java.Lang.Object data = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_data, JniHandleOwnership.DoNotTransfer);
            __this.TrackPageView (page, data);
        }
#pragma warning restore 0169

        /// <summary>
        /// Returns the class handle resolved by _members; new hides the base member of the same
        /// name.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Shared by every instance; the class path must match the Java class exactly, since each
        /// call is found by name and signature on it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/tracker/Tracker", typeof (Tracker));

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java object; transfer tells the base class whether to take over the
        /// reference.
        /// </summary>
        protected Tracker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/constructor[@name='Tracker' and count(parameter)=0]"
        [Register (".ctor", "()V", "")]
        public unsafe Tracker () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle that is already set means the Java object exists, so no second one is
            // created.
            if (Handle != IntPtr.Zero)
                return;

            // The handle is attached between the start and finish steps, so this peer is
            // registered before creation completes.
            var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackConversion' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("trackConversion", "(Ljava/lang/String;)V", "GetTrackConversion_Ljava_lang_String_Handler")]
        public virtual unsafe void TrackConversion (string conversion)
        {
            // Creates a Java string as a local reference; the finally block deletes it, so
            // repeated calls do not pile up local references even if the Java method throws.
            IntPtr native_conversion = JNIEnv.NewString (conversion);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_conversion);
                // The key names the Java method and its signature, one String argument and no
                // result, matching the Register attribute above.
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackConversion.(Ljava/lang/String;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_conversion);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackConversion' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Object']]"
        [Register ("trackConversion", "(Ljava/lang/String;Ljava/lang/Object;)V", "GetTrackConversion_Ljava_lang_String_Ljava_lang_Object_Handler")]
        public virtual unsafe void TrackConversion (string conversion, global::Java.Lang.Object data)
        {
            // Same string handling as the one-argument overload, with a second slot for the
            // object.
            IntPtr native_conversion = JNIEnv.NewString (conversion);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_conversion);
                // A null data is passed as a null reference; otherwise the peer's handle is
                // passed.
                __args [1] = new JniArgumentValue ((data == null) ? IntPtr.Zero : data.Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackConversion.(Ljava/lang/String;Ljava/lang/Object;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_conversion);
                // Keeps data reachable until the Java call has returned, so its handle is not
                // released while Java may still use it.
                GC.KeepAlive (data);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackCustomMethod' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Object...']]"
        [Register ("trackCustomMethod", "(Ljava/lang/String;[Ljava/lang/Object;)V", "GetTrackCustomMethod_Ljava_lang_String_arrayLjava_lang_Object_Handler")]
        public virtual unsafe void TrackCustomMethod (string methodName, params global::Java.Lang.Object[] data)
        {
            IntPtr native_methodName = JNIEnv.NewString (methodName);
            // Builds a Java Object array from the managed elements; for example
            // TrackCustomMethod("m", a, b) gives a two-element array, and TrackCustomMethod("m")
            // gives an empty one, because params passes an empty array.
            IntPtr native_data = JNIEnv.NewArray (data);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_methodName);
                __args [1] = new JniArgumentValue (native_data);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackCustomMethod.(Ljava/lang/String;[Ljava/lang/Object;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_methodName);
                if (data != null) {
                    // Copies the Java array's elements back into data, so changes made on the Java
                    // side appear in the caller's array, and then frees the local array reference.
                    JNIEnv.CopyArray (native_data, data);
                    JNIEnv.DeleteLocalRef (native_data);
                    // Keeps data and its elements reachable until after the copy back, so their
                    // handles stay valid.
                    GC.KeepAlive (data);
                }
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackEvent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("trackEvent", "(Ljava/lang/String;)V", "GetTrackEvent_Ljava_lang_String_Handler")]
        public virtual unsafe void TrackEvent (string e)
        {
            // Same pattern as the conversion overload: a Java string is made, passed, and freed in
            // finally.
            IntPtr native_e = JNIEnv.NewString (e);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_e);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackEvent.(Ljava/lang/String;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_e);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Object']]"
        [Register ("trackEvent", "(Ljava/lang/String;Ljava/lang/Object;)V", "GetTrackEvent_Ljava_lang_String_Ljava_lang_Object_Handler")]
        public virtual unsafe void TrackEvent (string e, global::Java.Lang.Object data)
        {
            // The string is freed in finally and data is kept alive there, in that order, after
            // the call returns.
            IntPtr native_e = JNIEnv.NewString (e);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_e);
                // A null data is passed as a null reference; otherwise the peer's handle is
                // passed.
                __args [1] = new JniArgumentValue ((data == null) ? IntPtr.Zero : data.Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackEvent.(Ljava/lang/String;Ljava/lang/Object;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_e);
                GC.KeepAlive (data);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackPageView' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("trackPageView", "(Ljava/lang/String;)V", "GetTrackPageView_Ljava_lang_String_Handler")]
        public virtual unsafe void TrackPageView (string page)
        {
            // Same pattern as the event overload, calling the page Java method instead.
            IntPtr native_page = JNIEnv.NewString (page);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_page);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackPageView.(Ljava/lang/String;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_page);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.tracker']/class[@name='Tracker']/method[@name='trackPageView' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Object']]"
        [Register ("trackPageView", "(Ljava/lang/String;Ljava/lang/Object;)V", "GetTrackPageView_Ljava_lang_String_Ljava_lang_Object_Handler")]
        public virtual unsafe void TrackPageView (string page, global::Java.Lang.Object data)
        {
            // Two-argument variant: the string is converted and freed in finally, and data is kept
            // alive until the call returns.
            IntPtr native_page = JNIEnv.NewString (page);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_page);
                // A null data is passed as a null reference; otherwise the peer's handle is
                // passed.
                __args [1] = new JniArgumentValue ((data == null) ? IntPtr.Zero : data.Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("trackPageView.(Ljava/lang/String;Ljava/lang/Object;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_page);
                // Holds data reachable past the Java call, so its handle is not released while in
                // use.
                GC.KeepAlive (data);
            }
        }

    }
}
