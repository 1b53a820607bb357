// Stand-in for Mono.Android's Android.Runtime (not served here): Register, JNIEnv, JValue, peer members; no Java VM behind it.
using System;
using System.Linq;
using Java.Interop;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public struct JValue
    {
        internal readonly long Raw;
        public JValue(IntPtr value) { Raw = (long)value; }
        public JValue(IJavaObject value) { Raw = value == null ? 0 : (long)value.Handle; }
        public JValue(bool value) { Raw = value ? 1 : 0; }
        public JValue(int value) { Raw = value; }
        public JValue(long value) { Raw = value; }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate unchanged, whereas Mono.Android wraps it so that managed exceptions
        /// thrown during a Java callback are handled before control returns to Java.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public static class JNIEnv
    {
        sealed class MethodId { public string Class, Name, Signature; }

        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : JniHandles.New("java/lang/String", text);

        /// <summary>
        /// The ownership argument is ignored here, so no local reference is released; in
        /// Mono.Android, TransferLocalRef makes this call delete the reference after reading the
        /// string.
        /// </summary>
        public static string GetString(IntPtr value, JniHandleOwnership transfer) => JniHandles.ValueOf(value) as string;

        public static IntPtr NewArray(Java.Lang.Object[] array) =>
            array == null ? IntPtr.Zero : JniHandles.New("[Ljava/lang/Object;", array.Select(o => o?.Handle ?? IntPtr.Zero).ToArray());

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            if (!(JniHandles.ValueOf(array_ptr) is IntPtr[] items)) return null;
            var result = Array.CreateInstance(element_type, items.Length);
            for (int i = 0; i < items.Length; i++) result.SetValue(JniHandles.GetPeer(items[i], element_type), i);
            return result;
        }

        public static void CopyArray(IntPtr src, Java.Lang.Object[] dest)
        {
            if (dest != null && JniHandles.ValueOf(src) is IntPtr[] items)
                for (int i = 0; i < dest.Length && i < items.Length; i++) dest[i] = (Java.Lang.Object)JniHandles.GetPeer(items[i], typeof(Java.Lang.Object));
        }

        public static void CopyArray(Java.Lang.Object[] src, IntPtr dest)
        {
            if (src != null && JniHandles.ValueOf(dest) is IntPtr[] items)
                for (int i = 0; i < src.Length && i < items.Length; i++) items[i] = src[i]?.Handle ?? IntPtr.Zero;
        }

        public static void DeleteLocalRef(IntPtr jobject) => JniHandles.Delete(jobject);
        public static void DeleteGlobalRef(IntPtr jobject) => JniHandles.Delete(jobject);
        /// <summary>
        /// Hands back the same handle instead of creating a distinct global reference as JNI does,
        /// so a later DeleteGlobalRef on it also removes the entry the original handle points to.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr jobject) => jobject;

        public static IntPtr GetObjectClass(IntPtr jobject) => JniHandles.Class(JniHandles.ClassOf(jobject) ?? "java/lang/Object");

        /// <summary>
        /// Compares the exact recorded class name only, so an object of a subclass is not reported
        /// as an instance; JNI's IsInstanceOf honours inheritance and interfaces.
        /// </summary>
        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) =>
            obj != IntPtr.Zero && JniHandles.ClassOf(obj) == JniHandles.ValueOf(clazz) as string;

        public static string GetClassNameFromInstance(IntPtr jobject) => JniHandles.ClassOf(jobject)?.Replace('/', '.');

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) =>
            JniHandles.New("jmethodID", new MethodId { Class = JniHandles.ValueOf(kls) as string, Name = name, Signature = signature }, true);

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod) => Call(jobject, jmethod, i => 0);

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) => Call(jobject, jmethod, i => parms[i].Raw);

        static void Call(IntPtr jobject, IntPtr jmethod, Func<int, long> raw)
        {
            var m = (MethodId)JniHandles.ValueOf(jmethod);
            JniCallLog.Record("instance", m.Class, m.Name, m.Signature, jobject, JniHandles.Arguments(m.Signature, raw));
        }

        public static IntPtr StartCreateInstance(string jniClassName, string signature, JValue[] constructorParameters)
        {
            JniCallLog.Record("new", jniClassName, "<init>", signature, IntPtr.Zero, JniHandles.Arguments(signature, i => constructorParameters[i].Raw));
            return JniHandles.New(jniClassName, null);
        }

        /// <summary>
        /// Does nothing here, since StartCreateInstance has already logged the constructor call; in
        /// Mono.Android this step runs the Java constructor on the allocated object.
        /// </summary>
        public static void FinishCreateInstance(IntPtr instance, string signature, JValue[] constructorParameters) { }
    }
}
