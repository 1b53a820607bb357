/*
 * Wraps a Java class that has a no-argument constructor and three virtual methods: one returns a
 * boolean, and two take nothing and return nothing. Managed calls go through the shared _members
 * table, which invokes each Java method by its name and signature. Each method's Register
 * attribute names a Get...Handler method that builds a cached delegate on first request; Java uses
 * these delegates when a managed subclass overrides the method, and the n_ methods find the
 * managed peer and call its override, so calls in both directions meet at the same virtual
 * members.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galretec.Settings
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.galretec.settings']/class[@name='Settings']"
    [global::Android.Runtime.Register("com/galretec/settings/Settings", DoNotGenerateAcw = true)]
    public class Settings : global::Java.Lang.Object
    {
        /// <summary>
        /// Cached delegate for the boolean method; it stays null until the first request and is
        /// reused afterward.
        /// </summary>
        static Delegate cb_areMethodCallOpcodesEnabled;
#pragma warning disable 0169
        /// <summary>
        /// Named in the Register attribute of AreMethodCallOpcodesEnabled, which is how the runtime
        /// finds it.
        /// </summary>
        static Delegate GetAreMethodCallOpcodesEnabledHandler()
        {
            if (cb_areMethodCallOpcodesEnabled == null)
                cb_areMethodCallOpcodesEnabled = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_AreMethodCallOpcodesEnabled);
            return cb_areMethodCallOpcodesEnabled;
        }

        /// <summary>
        /// The managed bool is passed back to Java as the method's boolean result.
        /// </summary>
        static bool n_AreMethodCallOpcodesEnabled(IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer leaves the receiver reference with Java; the peer found is the managed
            // object whose override runs.
            global::Com.Galretec.Settings.Settings __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Settings.Settings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.AreMethodCallOpcodesEnabled ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the disabling method, built once on request.
        /// </summary>
        static Delegate cb_disableMethodCallOpcodes;
#pragma warning disable 0169
        static Delegate GetDisableMethodCallOpcodesHandler()
        {
            if (cb_disableMethodCallOpcodes == null)
                cb_disableMethodCallOpcodes = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_DisableMethodCallOpcodes);
            return cb_disableMethodCallOpcodes;
        }

        /// <summary>
        /// Forwards a Java call to the managed virtual method, which may be a subclass override.
        /// </summary>
        static void n_DisableMethodCallOpcodes(IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galretec.Settings.Settings __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Settings.Settings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.DisableMethodCallOpcodes ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Cached delegate for the enabling method, built once on request.
        /// </summary>
        static Delegate cb_enableMethodCallOpcodes;
#pragma warning disable 0169
        static Delegate GetEnableMethodCallOpcodesHandler()
        {
            if (cb_enableMethodCallOpcodes == null)
                cb_enableMethodCallOpcodes = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_EnableMethodCallOpcodes);
            return cb_enableMethodCallOpcodes;
        }

        /// <summary>
        /// Forwards a Java call to the managed virtual method, which may be a subclass override.
        /// </summary>
        static void n_EnableMethodCallOpcodes(IntPtr jnienv, IntPtr native__this)
        {
            global::Com.Galretec.Settings.Settings __this = global::Java.Lang.Object.GetObject<global::Com.Galretec.Settings.Settings> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.EnableMethodCallOpcodes ();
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
        /// Shared by every instance; the Java class path must match exactly, since the class and
        /// its members are found by it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/galretec/settings/Settings", typeof (Settings));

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
        /// given reference.
        /// </summary>
        protected Settings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.galretec.settings']/class[@name='Settings']/constructor[@name='Settings' and count(parameter)=0]"
        [Register (".ctor", "()V", "")]
        public unsafe Settings () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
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

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.settings']/class[@name='Settings']/method[@name='areMethodCallOpcodesEnabled' and count(parameter)=0]"
        [Register ("areMethodCallOpcodesEnabled", "()Z", "GetAreMethodCallOpcodesEnabledHandler")]
        public virtual unsafe bool AreMethodCallOpcodesEnabled ()
        {
            // The key joins the Java method name and its signature, here no arguments and a
            // boolean result; it must match the Java method exactly.
            var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("areMethodCallOpcodesEnabled.()Z", this, null);
            return __rm;
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.settings']/class[@name='Settings']/method[@name='disableMethodCallOpcodes' and count(parameter)=0]"
        [Register ("disableMethodCallOpcodes", "()V", "GetDisableMethodCallOpcodesHandler")]
        public virtual unsafe void DisableMethodCallOpcodes ()
        {
            // No arguments are passed, so the argument pointer is null.
            _members.InstanceMethods.InvokeVirtualVoidMethod ("disableMethodCallOpcodes.()V", this, null);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.galretec.settings']/class[@name='Settings']/method[@name='enableMethodCallOpcodes' and count(parameter)=0]"
        [Register ("enableMethodCallOpcodes", "()V", "GetEnableMethodCallOpcodesHandler")]
        public virtual unsafe void EnableMethodCallOpcodes ()
        {
            // Same call shape as the disabling method, differing only in the Java method name.
            _members.InstanceMethods.InvokeVirtualVoidMethod ("enableMethodCallOpcodes.()V", this, null);
        }

    }
}
