/*
 * Lets managed code create and use objects of a Java class through a peer object. A static member
 * table, bound to the Java class name, resolves the class once and serves every call on this type.
 * The constructor makes the Java instance only when this peer has no handle yet. The one static
 * property calls a Java static method and returns its result as an IGalretecGestureRecognizer,
 * taking over the local reference it receives.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Model
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.galretec.model']/class[@name='GalretecGestureRecognizerFactory']"
    [global::Android.Runtime.Register("com/galretec/model/GalretecGestureRecognizerFactory", DoNotGenerateAcw = true)]
    public class GalretecGestureRecognizerFactory : global::Java.Lang.Object
    {
        /// <summary>
        /// Returns the JNI class handle that _members resolved from the class name; the new
        /// modifier hides the base member of the same name, so lookups use this Java class.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Shared by every instance; the string must match the Java class path exactly, because the
        /// class and its members are found by this name and signature.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/model/GalretecGestureRecognizerFactory", typeof (GalretecGestureRecognizerFactory));

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        protected GalretecGestureRecognizerFactory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.galretec.model']/class[@name='GalretecGestureRecognizerFactory']/constructor[@name='GalretecGestureRecognizerFactory' and count(parameter)=0]"
        [Register (".ctor", "()V", "")]
        public unsafe GalretecGestureRecognizerFactory () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle that is already set means the Java object exists, so a second one is not
            // created.
            if (Handle != IntPtr.Zero)
                return;

            // Creation runs in three steps: the instance is started, its handle is attached to
            // this peer, and then creation is finished, so the peer is registered before
            // construction completes.
            var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.model']/class[@name='GalretecGestureRecognizerFactory']/method[@name='getFourFingerGestureRecognizer' and count(parameter)=0]"
        public static unsafe global::Com.Galretec.Model.IGalretecGestureRecognizer FourFingerGestureRecognizer {
            [Register ("getFourFingerGestureRecognizer", "()Lcom/galretec/model/GalretecGestureRecognizer;", "")]
            get {
                var __rm = _members.StaticMethods.InvokeObjectMethod ("getFourFingerGestureRecognizer.()Lcom/galretec/model/GalretecGestureRecognizer;", null);
                // TransferLocalRef gives the returned local reference to the wrapper; the result
                // is typed by the interface, so the runtime may wrap it in the interface's
                // invoker.
                return global::Java.Lang.Object.GetObject<global::Com.Galretec.Model.IGalretecGestureRecognizer> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

    }
}
