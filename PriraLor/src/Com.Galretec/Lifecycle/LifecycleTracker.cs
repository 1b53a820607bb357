/*
 * Exposes an existing Java lifecycle-tracking class to managed code. Each public method turns its
 * arguments into JNI values and calls the Java method with the same signature through the shared
 * _members table. In the other direction, each Get...Handler supplies a cached delegate that Java
 * uses to reach its n_ counterpart. That counterpart finds the managed peer and calls the virtual
 * method, so managed subclasses can override the Java behaviour. Strings are turned into JNI local
 * references before each call and deleted in finally blocks, and a Java object must exist, from
 * either constructor, before any tracking method is called.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Lifecycle {
	/// <summary>
	/// DoNotGenerateAcw keeps the build from emitting a Java wrapper class, because the Java class
	/// named here already exists and this type only mirrors it.
	/// </summary>
	[global::Android.Runtime.Register ("com/galretec/lifecycle/LifecycleTracker", DoNotGenerateAcw=true)]
	public class LifecycleTracker : global::Java.Lang.Object {

		/// <summary>
		/// Shared lookup for the Java class: it resolves and caches the class reference and method
		/// IDs by name and JNI signature, and every property and call below goes through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/lifecycle/LifecycleTracker", typeof (LifecycleTracker));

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

		/// <summary>
		/// Used when a Java object already exists; transfer says whether this wrapper takes over
		/// the JNI reference or leaves it with whoever handed it in.
		/// </summary>
		protected LifecycleTracker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe LifecycleTracker () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle here means the Java side created the object first and this managed
			// peer is being attached to it, so a second Java instance must not be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance produces the Java object for the ()V constructor, SetHandle
				// binds it to this wrapper and takes over its local reference, and
				// FinishCreateInstance completes construction, which needs the handle already set,
				// so the order must stay.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for Java-to-managed calls of trackActivity; null until its getter first
		/// runs, then reused.
		/// </summary>
		static Delegate cb_trackActivity_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on TrackActivity, so the runtime calls it when binding
		/// the Java native method for a managed subclass; JNINativeWrapper.CreateDelegate wraps the
		/// callback with exception handling for the JNI boundary.
		/// </summary>
		static Delegate GetTrackActivity_Ljava_lang_String_Handler ()
		{
			if (cb_trackActivity_Ljava_lang_String_ == null)
				cb_trackActivity_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_TrackActivity_Ljava_lang_String_);
			return cb_trackActivity_Ljava_lang_String_;
		}

		/// <summary>
		/// Runs when Java calls trackActivity on a managed subclass: it finds the managed peer,
		/// copies the Java string into a managed one and calls the virtual method so the override
		/// runs. DoNotTransfer is used because both references belong to the Java caller.
		/// </summary>
		static void n_TrackActivity_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activity)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string activity = JNIEnv.GetString (native_activity, JniHandleOwnership.DoNotTransfer);
			__this.TrackActivity (activity);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackActivity", "(Ljava/lang/String;)V", "GetTrackActivity_Ljava_lang_String_Handler")]
		public virtual unsafe void TrackActivity (string activity)
		{
			// NewString makes a JNI local reference to a Java copy of activity; the finally block
			// deletes it even if the Java call throws, so repeated calls do not pile up local
			// references.
			IntPtr native_activity = JNIEnv.NewString (activity);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_activity);
				// The key pairs method name and JNI signature; for a managed subclass the call
				// goes non-virtually to the Java implementation, so an override that calls base
				// does not recurse into itself.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackActivity.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_activity);
			}
		}

		static Delegate cb_trackAppBackgrounded;
#pragma warning disable 0169
		static Delegate GetTrackAppBackgroundedHandler ()
		{
			if (cb_trackAppBackgrounded == null)
				cb_trackAppBackgrounded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TrackAppBackgrounded);
			return cb_trackAppBackgrounded;
		}

		static void n_TrackAppBackgrounded (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TrackAppBackgrounded ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackAppBackgrounded", "()V", "GetTrackAppBackgroundedHandler")]
		public virtual unsafe void TrackAppBackgrounded ()
		{
			try {
				// There are no arguments to marshal, so null stands in for the argument array and
				// the finally block has nothing to release.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackAppBackgrounded.()V", this, null);
			} finally {
			}
		}

		static Delegate cb_trackAppCrash_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetTrackAppCrash_Ljava_lang_String_Handler ()
		{
			if (cb_trackAppCrash_Ljava_lang_String_ == null)
				cb_trackAppCrash_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_TrackAppCrash_Ljava_lang_String_);
			return cb_trackAppCrash_Ljava_lang_String_;
		}

		static void n_TrackAppCrash_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_crashData)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string crashData = JNIEnv.GetString (native_crashData, JniHandleOwnership.DoNotTransfer);
			__this.TrackAppCrash (crashData);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackAppCrash", "(Ljava/lang/String;)V", "GetTrackAppCrash_Ljava_lang_String_Handler")]
		public virtual unsafe void TrackAppCrash (string crashData)
		{
			IntPtr native_crashData = JNIEnv.NewString (crashData);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_crashData);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackAppCrash.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_crashData);
			}
		}

		static Delegate cb_trackAppForegrounded;
#pragma warning disable 0169
		static Delegate GetTrackAppForegroundedHandler ()
		{
			if (cb_trackAppForegrounded == null)
				cb_trackAppForegrounded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TrackAppForegrounded);
			return cb_trackAppForegrounded;
		}

		static void n_TrackAppForegrounded (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TrackAppForegrounded ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackAppForegrounded", "()V", "GetTrackAppForegroundedHandler")]
		public virtual unsafe void TrackAppForegrounded ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackAppForegrounded.()V", this, null);
			} finally {
			}
		}

		static Delegate cb_trackAppInstall;
#pragma warning disable 0169
		static Delegate GetTrackAppInstallHandler ()
		{
			if (cb_trackAppInstall == null)
				cb_trackAppInstall = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TrackAppInstall);
			return cb_trackAppInstall;
		}

		static void n_TrackAppInstall (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TrackAppInstall ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackAppInstall", "()V", "GetTrackAppInstallHandler")]
		public virtual unsafe void TrackAppInstall ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackAppInstall.()V", this, null);
			} finally {
			}
		}

		static Delegate cb_trackAppLaunch;
#pragma warning disable 0169
		static Delegate GetTrackAppLaunchHandler ()
		{
			if (cb_trackAppLaunch == null)
				cb_trackAppLaunch = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TrackAppLaunch);
			return cb_trackAppLaunch;
		}

		static void n_TrackAppLaunch (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TrackAppLaunch ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackAppLaunch", "()V", "GetTrackAppLaunchHandler")]
		public virtual unsafe void TrackAppLaunch ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackAppLaunch.()V", this, null);
			} finally {
			}
		}

		static Delegate cb_trackAppUpgrade;
#pragma warning disable 0169
		static Delegate GetTrackAppUpgradeHandler ()
		{
			if (cb_trackAppUpgrade == null)
				cb_trackAppUpgrade = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_TrackAppUpgrade);
			return cb_trackAppUpgrade;
		}

		static void n_TrackAppUpgrade (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TrackAppUpgrade ();
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackAppUpgrade", "()V", "GetTrackAppUpgradeHandler")]
		public virtual unsafe void TrackAppUpgrade ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackAppUpgrade.()V", this, null);
			} finally {
			}
		}

		static Delegate cb_trackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetTrackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_Handler ()
		{
			if (cb_trackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_ == null)
				cb_trackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_TrackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_);
			return cb_trackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_;
		}

		static void n_TrackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_action, IntPtr native_data)
		{
			global::Com.Galretec.Lifecycle.LifecycleTracker __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Lifecycle.LifecycleTracker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string action = JNIEnv.GetString (native_action, JniHandleOwnership.DoNotTransfer);
			// A zero handle for the Uri yields null here, so the override can receive a null data
			// argument.
			global::Android.Net.Uri data = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_data, JniHandleOwnership.DoNotTransfer);
			__this.TrackDeepLinkOpened (action, data);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("trackDeepLinkOpened", "(Ljava/lang/String;Landroid/net/Uri;)V", "GetTrackDeepLinkOpened_Ljava_lang_String_Landroid_net_Uri_Handler")]
		public virtual unsafe void TrackDeepLinkOpened (string action, global::Android.Net.Uri data)
		{
			IntPtr native_action = JNIEnv.NewString (action);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_action);
				// A null Uri is sent as IntPtr.Zero, which Java sees as null; otherwise the
				// wrapper's existing handle is passed without creating a new reference.
				__args [1] = new JniArgumentValue ((data == null) ? IntPtr.Zero : ((global::Java.Lang.Object) data).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("trackDeepLinkOpened.(Ljava/lang/String;Landroid/net/Uri;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_action);
				// Keeps data reachable until the Java call returns, because only its raw handle
				// was passed and an earlier collection could release that handle during the call.
				global::System.GC.KeepAlive (data);
			}
		}

	}
}
