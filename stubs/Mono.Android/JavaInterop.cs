// Stand-in for Java.Interop (Mono.Android, not served here): JNI peers, references and member invocation, with no Java VM behind them.
// Every Java call is recorded in JniCallLog (class, method, JNI signature, arguments as strings) and answers a default value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) { Handle = handle; }
        public IntPtr Handle { get; }
        public bool IsValid => Handle != IntPtr.Zero;
    }

    public struct JniArgumentValue
    {
        internal readonly long Raw;
        public JniArgumentValue(IntPtr value) { Raw = (long)value; }
        public JniArgumentValue(JniObjectReference value) { Raw = (long)value.Handle; }
        public JniArgumentValue(bool value) { Raw = value ? 1 : 0; }
        public JniArgumentValue(int value) { Raw = value; }
        public JniArgumentValue(long value) { Raw = value; }
        public JniArgumentValue(float value) { Raw = BitConverter.ToInt32(BitConverter.GetBytes(value), 0); }
        public JniArgumentValue(double value) { Raw = BitConverter.DoubleToInt64Bits(value); }
    }

    /// <summary>One Java call the managed side asked for.</summary>
    public sealed class JniCall
    {
        internal JniCall(string kind, string className, string methodName, string signature, string target, string[] arguments)
        {
            Kind = kind; ClassName = className; MethodName = methodName; Signature = signature; Target = target; Arguments = arguments;
        }
        public string Kind { get; }          // "static", "instance" or "new"
        public string ClassName { get; }     // JNI class name, e.g. com/ensighten/Ensighten
        public string MethodName { get; }    // Java method name, "<init>" for constructors
        public string Signature { get; }     // JNI signature, e.g. (Ljava/lang/String;)V
        public string Target { get; }        // receiver of an instance call (class@handle), else null
        public IReadOnlyList<string> Arguments { get; }
        public override string ToString() =>
            $"{ClassName}.{MethodName}{Signature} {Kind}{(Target == null ? "" : " on " + Target)} ({string.Join(", ", Arguments)})";
    }

    public static class JniCallLog
    {
        static readonly List<JniCall> calls = new List<JniCall>();
        public static event Action<JniCall> CallRecorded;
        public static IReadOnlyList<JniCall> Calls { get { lock (calls) return calls.ToArray(); } }
        public static void Clear() { lock (calls) calls.Clear(); }

        internal static void Record(string kind, string className, string encodedMember, IntPtr target, string[] arguments)
        {
            int dot = encodedMember.IndexOf('.');
            Record(kind, className, encodedMember.Substring(0, dot), encodedMember.Substring(dot + 1), target, arguments);
        }

        internal static void Record(string kind, string className, string name, string signature, IntPtr target, string[] arguments)
        {
            var call = new JniCall(kind, className, name, signature, target == IntPtr.Zero ? null : JniHandles.Describe(target), arguments);
            lock (calls) calls.Add(call);
            CallRecorded?.Invoke(call);
        }
    }

    // The "Java heap": handles for objects, strings, arrays, classes and method ids.
    internal static class JniHandles
    {
        sealed class Entry { public string Class; public object Value; public bool Pinned; }
        static readonly Dictionary<IntPtr, Entry> entries = new Dictionary<IntPtr, Entry>();
        static readonly Dictionary<string, IntPtr> classes = new Dictionary<string, IntPtr>();
        static readonly Dictionary<IntPtr, object> peers = new Dictionary<IntPtr, object>();
        static long next;

        public static IntPtr New(string className, object value, bool pinned = false)
        {
            lock (entries)
            {
                var h = new IntPtr(++next);
                entries[h] = new Entry { Class = className, Value = value, Pinned = pinned };
                return h;
            }
        }

        public static IntPtr Class(string name)
        {
            lock (entries)
            {
                if (!classes.TryGetValue(name, out var h))
                    classes[name] = h = New("java/lang/Class", name, true);
                return h;
            }
        }

        public static string ClassOf(IntPtr h) { lock (entries) return entries.TryGetValue(h, out var e) ? e.Class : null; }
        public static object ValueOf(IntPtr h) { lock (entries) return entries.TryGetValue(h, out var e) ? e.Value : null; }

        public static void Delete(IntPtr h)
        {
            lock (entries)
                if (entries.TryGetValue(h, out var e) && !e.Pinned && !peers.ContainsKey(h))
                    entries.Remove(h);
        }

        public static string ClassNameOf(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var r = t.GetCustomAttribute<RegisterAttribute>(false);
                if (r != null) return r.Name;
            }
            return "java/lang/Object";
        }

        public static void AddPeer(IntPtr h, object peer)
        {
            lock (entries)
            {
                if (!entries.TryGetValue(h, out var e)) entries[h] = e = new Entry { Class = ClassNameOf(peer.GetType()) };
                peers[h] = peer;
            }
        }

        public static void RemovePeer(IntPtr h) { lock (entries) { peers.Remove(h); entries.Remove(h); } }

        public static object GetPeer(IntPtr h, Type type)
        {
            if (h == IntPtr.Zero) return null;
            lock (entries)
                if (peers.TryGetValue(h, out var p) && type.IsInstanceOfType(p)) return p;
            var peerType = type;
            if (type.IsInterface)
            {
                var connector = type.GetCustomAttribute<RegisterAttribute>(false)?.Connector;
                peerType = string.IsNullOrEmpty(connector) ? null : type.Assembly.GetType(connector.Replace('/', '+'));
                if (peerType == null) throw new InvalidCastException($"No invoker type for Java interface {type.FullName}.");
            }
            return Activator.CreateInstance(peerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { h, JniHandleOwnership.DoNotTransfer }, null);
        }

        public static string Describe(IntPtr h)
        {
            if (h == IntPtr.Zero) return "null";
            Entry e;
            lock (entries) entries.TryGetValue(h, out e);
            if (e == null) return "?@" + (long)h;
            if (e.Value is string s) return e.Class == "java/lang/String" ? Quote(s) : e.Class + "@" + (long)h + "(" + s + ")";
            if (e.Value is IntPtr[] items) return "[" + string.Join(", ", items.Select(Describe)) + "]";
            return e.Class + "@" + (long)h;
        }

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

        // Formats the raw argument values after the parameter types of a JNI signature.
        public static string[] Arguments(string signature, Func<int, long> raw)
        {
            var list = new List<string>();
            for (int i = signature.IndexOf('(') + 1; i > 0 && i < signature.Length && signature[i] != ')'; i++)
            {
                int start = i;
                while (signature[i] == '[') i++;
                if (signature[i] == 'L') i = signature.IndexOf(';', i);
                long v = raw(list.Count);
                string text;
                if (signature[start] == 'L' || signature[start] == '[') text = Describe(new IntPtr(v));
                else switch (signature[start])
                {
                    case 'Z': text = v != 0 ? "true" : "false"; break;
                    case 'F': text = BitConverter.ToSingle(BitConverter.GetBytes((int)v), 0).ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                    case 'D': text = BitConverter.Int64BitsToDouble(v).ToString(System.Globalization.CultureInfo.InvariantCulture); break;
                    case 'C': text = "'" + (char)v + "'"; break;
                    default: text = v.ToString(); break;
                }
                list.Add(text);
            }
            return list.ToArray();
        }

        public static unsafe string[] Arguments(string signature, JniArgumentValue* args) =>
            Arguments(signature, i => args == null ? 0 : args[i].Raw);

        // A new object of the class a signature returns, or null for strings, arrays and primitives.
        public static IntPtr NewReturnValue(string signature)
        {
            var r = signature.Substring(signature.IndexOf(')') + 1);
            return r.StartsWith("L") && r != "Ljava/lang/String;" ? New(r.Substring(1, r.Length - 2), null) : IntPtr.Zero;
        }
    }

    public class JniType
    {
        /// <summary>
        /// Any name yields a class handle here, created on first use and reused afterwards;
        /// Java.Interop looks the class up through JNI and throws when it does not exist.
        /// </summary>
        public JniType(string classname)
        {
            Name = classname;
            PeerReference = new JniObjectReference(JniHandles.Class(classname));
        }
        public string Name { get; }
        public JniObjectReference PeerReference { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
        }
        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
    }

    public sealed class JniInstanceMethods
    {
        readonly JniPeerMembers members;
        internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

        /// <summary>
        /// Unlike Java.Interop, which allocates or constructs a real Java object, this only hands
        /// out a fresh handle tagged with the peer's class and logs the constructor call with its
        /// arguments formatted after the signature.
        /// </summary>
        public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
        {
            var h = JniHandles.New(members.JniPeerTypeName, null);
            JniCallLog.Record("new", members.JniPeerTypeName, "<init>", constructorSignature, IntPtr.Zero, JniHandles.Arguments(constructorSignature, parameters));
            return new JniObjectReference(h);
        }

        /// <summary>
        /// Empty in this stub; in Java.Interop this step can invoke the Java constructor on the
        /// instance allocated by StartCreateInstance.
        /// </summary>
        public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }

        /// <summary>
        /// No Java method runs: the call is only logged, whereas Java.Interop invokes the method on
        /// the peer's Java object.
        /// </summary>
        public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
            Record(encodedMember, self, parameters);

        /// <summary>
        /// Always answers false after logging, whatever value the Java method would have returned.
        /// </summary>
        public unsafe bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            Record(encodedMember, self, parameters);
            return false;
        }

        unsafe void Record(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
            JniCallLog.Record("instance", members.JniPeerTypeName, encodedMember, self?.PeerReference.Handle ?? IntPtr.Zero,
                JniHandles.Arguments(encodedMember.Substring(encodedMember.IndexOf('.') + 1), parameters));
    }

    public sealed class JniStaticMethods
    {
        readonly JniPeerMembers members;
        internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

        public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => Record(encodedMember, parameters);

        /// <summary>
        /// Java.Interop returns the reference the Java method gives back; this stub returns a new
        /// handle of the declared return class instead. For example, a member ending in )Lcom/x/Y;
        /// yields a new com/x/Y handle. A member returning a string, array or primitive yields an
        /// invalid reference.
        /// </summary>
        public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters)
        {
            Record(encodedMember, parameters);
            return new JniObjectReference(JniHandles.NewReturnValue(encodedMember));
        }

        unsafe void Record(string encodedMember, JniArgumentValue* parameters) =>
            JniCallLog.Record("static", members.JniPeerTypeName, encodedMember, IntPtr.Zero,
                JniHandles.Arguments(encodedMember.Substring(encodedMember.IndexOf('.') + 1), parameters));
    }
}
