/*
 * Binds a Java interface with one no-argument void method to a managed interface and an invoker
 * that wraps Java objects implementing it. The invoker checks the object's type while it is
 * constructed, holds a global reference to the object's concrete class for method lookups, and
 * deletes it on Dispose. Calls from Java come in through a lazily created delegate that finds the
 * managed peer and calls its DoAction.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Model
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizerCompletionHandler']"
    [Register ("com/galretec/model/GalretecGestureRecognizerCompletionHandler", "", "Com.Galretec.Model.IGalretecGestureRecognizerCompletionHandlerInvoker")]
    public partial interface IGalretecGestureRecognizerCompletionHandler : IJavaObject
    {

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/interface[@name='GalretecGestureRecognizerCompletionHandler']/method[@name='doAction' and count(parameter)=0]"
        [Register ("doAction", "()V", "GetDoActionHandler:Com.Galretec.Model.IGalretecGestureRecognizerCompletionHandlerInvoker, PriraLor")]
        void DoAction ();

    }

    [global::Android.Runtime.Register ("com/galretec/model/GalretecGestureRecognizerCompletionHandler", DoNotGenerateAcw=true)]
    internal class IGalretecGestureRecognizerCompletionHandlerInvoker : global::Java.Lang.Object, IGalretecGestureRecognizerCompletionHandler {

        /// <summary>
        /// Resolves the interface class by name; Validate uses it for the instance-of check.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/model/GalretecGestureRecognizerCompletionHandler", typeof (IGalretecGestureRecognizerCompletionHandlerInvoker));

        /// <summary>
        /// Global reference owned by this invoker; set in the constructor, deleted and zeroed in
        /// Dispose so a second Dispose does nothing.
        /// </summary>
        IntPtr class_ref;

        public static new IGalretecGestureRecognizerCompletionHandler GetObject (IntPtr handle, JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<IGalretecGestureRecognizerCompletionHandler> (handle, transfer);
        }

        static IntPtr Validate (IntPtr handle)
        {
            // Rejects a handle whose Java object does not implement the interface, before the base
            // constructor stores it.
            if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                        JNIEnv.GetClassNameFromInstance (handle), "com.galretec.model.GalretecGestureRecognizerCompletionHandler"));
            return handle;
        }

        protected override void Dispose (bool disposing)
        {
            if (this.class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef (this.class_ref);
            this.class_ref = IntPtr.Zero;
            base.Dispose (disposing);
        }

        public IGalretecGestureRecognizerCompletionHandlerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
        {
            // The local class reference is promoted to a global one so it outlives this JNI frame,
            // then freed.
            IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
            this.class_ref = JNIEnv.NewGlobalRef (local_ref);
            JNIEnv.DeleteLocalRef (local_ref);
        }

        static Delegate cb_doAction;
#pragma warning disable 0169
        /// <summary>
        /// Creates the delegate on the first request and returns the cached one after that.
        /// </summary>
        static Delegate GetDoActionHandler ()
        {
            if (cb_doAction == null)
                cb_doAction = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_DoAction);
            return cb_doAction;
        }

        /// <summary>
        /// Entry point for Java; DoNotTransfer leaves the receiver reference with the caller.
        /// </summary>
        static void n_DoAction (IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galretec.Model.IGalretecGestureRecognizerCompletionHandler __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Model.IGalretecGestureRecognizerCompletionHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.DoAction ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Zero until the first DoAction call looks it up on class_ref, then reused.
        /// </summary>
        IntPtr id_doAction;
        public unsafe void DoAction ()
        {
            if (id_doAction == IntPtr.Zero)
                id_doAction = JNIEnv.GetMethodID (class_ref, "doAction", "()V");
            JNIEnv.CallVoidMethod (Handle, id_doAction);
        }

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Uses the wrapped object's concrete class, not the interface's class handle.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }
    }

}
