/*
 * Gives managed code a static Java method that takes an object, a lifecycle method name and an
 * argument array. OnLifecycleMethod converts these to JNI values, makes the call through the
 * shared _members table, copies the array back and releases the references it created.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Model.Activity {
	[global::Android.Runtime.Register ("com/galretec/model/activity/GalretecActivityHandler", DoNotGenerateAcw=true)]
	public class GalretecActivityHandler : global::Java.Lang.Object {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/model/activity/GalretecActivityHandler", typeof (GalretecActivityHandler));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected GalretecActivityHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe GalretecActivityHandler () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		[global::Android.Runtime.Register ("onLifecycleMethod", "(Ljava/lang/Object;Ljava/lang/String;[Ljava/lang/Object;)V", "")]
		public static unsafe void OnLifecycleMethod (global::Java.Lang.Object thisRef, string lifecycleMethod, global::Java.Lang.Object[] @params)
		{
			IntPtr native_lifecycleMethod = JNIEnv.NewString (lifecycleMethod);
			// NewArray builds a Java Object[] from the elements of params; a null params goes
			// through as a null array.
			IntPtr native_params = JNIEnv.NewArray (@params);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// thisRef is passed by its existing handle, or as Java null when absent.
				__args [0] = new JniArgumentValue ((thisRef == null) ? IntPtr.Zero : ((global::Java.Lang.Object) thisRef).Handle);
				__args [1] = new JniArgumentValue (native_lifecycleMethod);
				__args [2] = new JniArgumentValue (native_params);
				_members.StaticMethods.InvokeVoidMethod ("onLifecycleMethod.(Ljava/lang/Object;Ljava/lang/String;[Ljava/lang/Object;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_lifecycleMethod);
				if (@params != null) {
					// When an array was created, CopyArray writes the Java array's elements back
					// into params so any replacements made by the Java method reach the caller;
					// the array's local reference is then freed.
					JNIEnv.CopyArray (native_params, @params);
					JNIEnv.DeleteLocalRef (native_params);
					GC.KeepAlive (thisRef);
					GC.KeepAlive (@params);
				}
			}
		}

	}
}
