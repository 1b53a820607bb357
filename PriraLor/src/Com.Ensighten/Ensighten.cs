/*
 * Exposes static methods of the Java class com/ensighten/Ensighten to C# through JNI. The wrappers
 * that take strings turn them into Java local string references and pack them into a
 * stack-allocated JniArgumentValue array. They then invoke the static Java method named by a
 * "name.signature" key through the shared _members table, and delete the local references in a
 * finally block, so they are released even when the Java call throws. The type is registered with
 * DoNotGenerateAcw, so no Java callable wrapper is produced and the Java class must ship with the
 * app.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Ensighten
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']"
    [global::Android.Runtime.Register("com/ensighten/Ensighten", DoNotGenerateAcw = true)]
    public class Ensighten : global::Java.Lang.Object
    {
        /// <summary>
        /// Returns the JNI class handle held by _members. It is declared new, so it hides the
        /// inherited class_ref and code on this type resolves to com/ensighten/Ensighten.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// The single peer-member table for this type. It pairs the Java class name with the
        /// managed type, and every static call and the overrides below use it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/ensighten/Ensighten", typeof (Ensighten));

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType hand the same Java class and managed type to the
        /// Java.Lang.Object base, which uses them when resolving this binding's Java members.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java object reference. The transfer argument states how ownership of
        /// that handle passes to the new peer, for example whether a local reference is taken over.
        /// Because the constructor is protected, C# code can call it only from a subclass.
        /// </summary>
        protected Ensighten (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='setDebugEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
        [Register ("setDebugEnabled", "(Z)V", "")]
        public static unsafe void SetDebugEnabled (bool enabled)
        {
            // One slot holds the single argument. The "(Z)V" signature means one Java boolean in
            // and void back, and stackalloc keeps the array on the stack, which is why the method
            // is unsafe.
            JniArgumentValue* __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (enabled);
            _members.StaticMethods.InvokeVoidMethod ("setDebugEnabled.(Z)V", __args);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='bootstrap' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
        [Register ("bootstrap", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
        public static unsafe void Bootstrap (global::Android.Content.Context context, string accountId, string appId)
        {
            // Both strings become JNI local references before the try block. The finally below
            // frees them, so repeated calls do not pile up entries in the thread's local reference
            // table.
            IntPtr native_accountId = JNIEnv.NewString (accountId);
            IntPtr native_appId = JNIEnv.NewString (appId);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [3];
                // A null context goes to Java as a zero handle, that is a null reference;
                // otherwise the peer's handle is passed.
                __args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                __args [1] = new JniArgumentValue (native_accountId);
                __args [2] = new JniArgumentValue (native_appId);
                _members.StaticMethods.InvokeVoidMethod ("bootstrap.(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_accountId);
                JNIEnv.DeleteLocalRef (native_appId);
                // Keeps the managed context object reachable until the Java call has returned, so
                // garbage collection cannot release its handle while Java is still using it.
                GC.KeepAlive (context);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='trackPageView' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("trackPageView", "(Ljava/lang/String;)V", "")]
        public static unsafe void TrackPageView (string pageName)
        {
            // Follows the same pattern with one string: create the local reference, call
            // trackPageView with signature "(Ljava/lang/String;)V", and delete the reference in
            // finally.
            IntPtr native_pageName = JNIEnv.NewString (pageName);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_pageName);
                _members.StaticMethods.InvokeVoidMethod ("trackPageView.(Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_pageName);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='trackPageView' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
        [Register ("trackPageView", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        public static unsafe void TrackPageView (string pageName, string data)
        {
            // Overload with a second string. The signature in the call key, two Java strings in
            // and void back, is what selects this overload of trackPageView on the Java side.
            IntPtr native_pageName = JNIEnv.NewString (pageName);
            IntPtr native_data = JNIEnv.NewString (data);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_pageName);
                __args [1] = new JniArgumentValue (native_data);
                _members.StaticMethods.InvokeVoidMethod ("trackPageView.(Ljava/lang/String;Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_pageName);
                JNIEnv.DeleteLocalRef (native_data);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='trackEvent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("trackEvent", "(Ljava/lang/String;)V", "")]
        public static unsafe void TrackEvent (string eventName)
        {
            // trackEvent follows the same create, call and delete sequence for its single string.
            IntPtr native_eventName = JNIEnv.NewString (eventName);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_eventName);
                _members.StaticMethods.InvokeVoidMethod ("trackEvent.(Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_eventName);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='trackEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
        [Register ("trackEvent", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        public static unsafe void TrackEvent (string eventName, string data)
        {
            // Two-string trackEvent. Both local references are deleted in finally whether or not
            // the call succeeds.
            IntPtr native_eventName = JNIEnv.NewString (eventName);
            IntPtr native_data = JNIEnv.NewString (data);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_eventName);
                __args [1] = new JniArgumentValue (native_data);
                _members.StaticMethods.InvokeVoidMethod ("trackEvent.(Ljava/lang/String;Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_eventName);
                JNIEnv.DeleteLocalRef (native_data);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='trackConversion' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("trackConversion", "(Ljava/lang/String;)V", "")]
        public static unsafe void TrackConversion (string conversionName)
        {
            // trackConversion with one string follows the same sequence.
            IntPtr native_conversionName = JNIEnv.NewString (conversionName);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_conversionName);
                _members.StaticMethods.InvokeVoidMethod ("trackConversion.(Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_conversionName);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.ensighten']/class[@name='Ensighten']/method[@name='trackConversion' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
        [Register ("trackConversion", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        public static unsafe void TrackConversion (string conversionName, string data)
        {
            // Two-string trackConversion, whose signature key picks the Java overload with two
            // String parameters.
            IntPtr native_conversionName = JNIEnv.NewString (conversionName);
            IntPtr native_data = JNIEnv.NewString (data);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_conversionName);
                __args [1] = new JniArgumentValue (native_data);
                _members.StaticMethods.InvokeVoidMethod ("trackConversion.(Ljava/lang/String;Ljava/lang/String;)V", __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_conversionName);
                JNIEnv.DeleteLocalRef (native_data);
            }
        }

    }
}
