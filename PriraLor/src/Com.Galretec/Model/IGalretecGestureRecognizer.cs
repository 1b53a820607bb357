/*
 * Maps a Java interface with two void methods, one taking a MotionEvent and one taking nothing,
 * onto a managed interface, and supplies an invoker class that wraps Java objects implementing it.
 * Managed calls go through the invoker, which looks up each JNI method ID once against a global
 * reference to the wrapped object's class, caches it per instance, and then calls the Java method.
 * Calls from Java arrive at static n_ methods through delegates that the Get...Handler methods
 * named in the Register attributes build lazily; each finds the managed peer of the Java object
 * and forwards to its implementation.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Model
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizer']"
    [Register ("com/galretec/model/GalretecGestureRecognizer", "", "Com.Galretec.Model.IGalretecGestureRecognizerInvoker")]
    public partial interface IGalretecGestureRecognizer : IJavaObject
    {

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizer']/method[@name='process' and count(parameter)=1 and parameter[1][@type='android.view.MotionEvent']]"
        [Register ("process", "(Landroid/view/MotionEvent;)V", "GetProcess_Landroid_view_MotionEvent_Handler:Com.Galretec.Model.IGalretecGestureRecognizerInvoker, PriraLor")]
        void Process (global::Android.Views.MotionEvent p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizer']/method[@name='reset' and count(parameter)=0]"
        [Register ("reset", "()V", "GetResetHandler:Com.Galretec.Model.IGalretecGestureRecognizerInvoker, PriraLor")]
        void Reset ();

    }

    /// <summary>
    /// DoNotGenerateAcw means no Java class is produced for this type; it only wraps Java objects
    /// that already implement the interface.
    /// </summary>
    [global::Android.Runtime.Register ("com/galretec/model/GalretecGestureRecognizer", DoNotGenerateAcw=true)]
    internal class IGalretecGestureRecognizerInvoker : global::Java.Lang.Object, IGalretecGestureRecognizer {

        /// <summary>
        /// Used for the type check in Validate, which tests against the interface itself; method
        /// IDs come from class_ref instead.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/model/GalretecGestureRecognizer", typeof (IGalretecGestureRecognizerInvoker));

        /// <summary>
        /// Global reference to the wrapped object's own class, made in the constructor and released
        /// in Dispose; method IDs are looked up on it.
        /// </summary>
        IntPtr class_ref;

        public static new IGalretecGestureRecognizer GetObject (IntPtr handle, JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<IGalretecGestureRecognizer> (handle, transfer);
        }

        /// <summary>
        /// Called inside the base constructor call, so a handle of the wrong Java type throws
        /// InvalidCastException before this peer ever stores it.
        /// </summary>
        static IntPtr Validate (IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                        JNIEnv.GetClassNameFromInstance (handle), "com.galretec.model.GalretecGestureRecognizer"));
            return handle;
        }

        protected override void Dispose (bool disposing)
        {
            // The check and the zeroing that follows keep a repeated Dispose from deleting the
            // same global reference twice.
            if (this.class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef (this.class_ref);
            this.class_ref = IntPtr.Zero;
            base.Dispose (disposing);
        }

        public IGalretecGestureRecognizerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
        {
            // GetObjectClass returns a local reference, valid only in the current JNI frame, so it
            // is promoted to a global one and the local one is freed at once.
            IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
            this.class_ref = JNIEnv.NewGlobalRef (local_ref);
            JNIEnv.DeleteLocalRef (local_ref);
        }

        /// <summary>
        /// Holds one delegate that serves every Java call of process; it stays null until the first
        /// request.
        /// </summary>
        static Delegate cb_process_Landroid_view_MotionEvent_;
#pragma warning disable 0169
        /// <summary>
        /// Named in the interface's Register attribute; returns the delegate bound to the Java
        /// method, wrapping n_Process_Landroid_view_MotionEvent_ on first use and reusing it
        /// afterward.
        /// </summary>
        static Delegate GetProcess_Landroid_view_MotionEvent_Handler ()
        {
            if (cb_process_Landroid_view_MotionEvent_ == null)
                cb_process_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Process_Landroid_view_MotionEvent_);
            return cb_process_Landroid_view_MotionEvent_;
        }

        /// <summary>
        /// Both the receiver and the MotionEvent are resolved with DoNotTransfer, so the references
        /// remain with the Java caller and are not released here.
        /// </summary>
        static void n_Process_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            global::Com.Galretec.Model.IGalretecGestureRecognizer __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Model.IGalretecGestureRecognizer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Android.Views.MotionEvent p0 = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.Process (p0);
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached per instance rather than statically, because it is looked up on this object's
        /// class_ref.
        /// </summary>
        IntPtr id_process_Landroid_view_MotionEvent_;
        public unsafe void Process (global::Android.Views.MotionEvent p0)
        {
            if (id_process_Landroid_view_MotionEvent_ == IntPtr.Zero)
                id_process_Landroid_view_MotionEvent_ = JNIEnv.GetMethodID (class_ref, "process", "(Landroid/view/MotionEvent;)V");
            // One argument slot on the stack; the JValue carries the MotionEvent's JNI handle.
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (p0);
            JNIEnv.CallVoidMethod (Handle, id_process_Landroid_view_MotionEvent_, __args);
        }

        /// <summary>
        /// Built once by GetResetHandler and then reused for each Java call of reset.
        /// </summary>
        static Delegate cb_reset;
#pragma warning disable 0169
        static Delegate GetResetHandler ()
        {
            if (cb_reset == null)
                cb_reset = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Reset);
            return cb_reset;
        }

        /// <summary>
        /// Same lookup as the process entry point, with no argument to convert.
        /// </summary>
        static void n_Reset (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galretec.Model.IGalretecGestureRecognizer __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Model.IGalretecGestureRecognizer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Reset ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Zero until the first Reset call looks it up on class_ref.
        /// </summary>
        IntPtr id_reset;
        public unsafe void Reset ()
        {
            if (id_reset == IntPtr.Zero)
                id_reset = JNIEnv.GetMethodID (class_ref, "reset", "()V");
            JNIEnv.CallVoidMethod (Handle, id_reset);
        }

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Points at the wrapped object's concrete class rather than at the interface's class
        /// handle.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }
    }

}
