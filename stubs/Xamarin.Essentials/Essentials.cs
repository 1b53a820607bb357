// Stand-in for Xamarin.Essentials (not served here): the device APIs the app calls, backed by this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message) { }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    /// <summary>What the app asked the device to open (Kind: Browser, PhoneDialer, Email).</summary>
    public class DeviceRequest
    {
        public string Kind { get; set; }
        public string Target { get; set; }
        public string Detail { get; set; }
        public override string ToString() => $"{Kind}: {Target}" + (Detail == null ? "" : $" ({Detail})");
    }

    /// <summary>Records every Browser/PhoneDialer/Email request so a host can show it.</summary>
    public static class DeviceRecorder
    {
        static readonly List<DeviceRequest> requests = new List<DeviceRequest>();
        public static event Action<DeviceRequest> Requested;
        public static IReadOnlyList<DeviceRequest> Requests { get { lock (requests) return requests.ToList(); } }
        public static DeviceRequest Last { get { lock (requests) return requests.LastOrDefault(); } }
        public static void Clear() { lock (requests) requests.Clear(); }

        internal static void Record(string kind, string target, string detail = null)
        {
            var r = new DeviceRequest { Kind = kind, Target = target, Detail = detail };
            lock (requests) requests.Add(r);
            Requested?.Invoke(r);
        }
    }

    public static class Connectivity
    {
        static NetworkAccess access = NetworkAccess.Internet;
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>Internet unless a test switches it; a change raises ConnectivityChanged.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => access;
            set
            {
                if (access == value) return;
                access = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }
    }

    public static class FileSystem
    {
        /// <summary>
        /// Xamarin.Essentials gives the app's own data folder on the device. Here it is a folder on
        /// this machine, created again on every read.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GALBERA_APP_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "galbera-app");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    /// <summary>A key/value file under AppDataDirectory, read and written on each call so it survives a restart.</summary>
    internal class KeyValueFile
    {
        readonly string name;
        public KeyValueFile(string name) { this.name = name; }
        string PathName => Path.Combine(FileSystem.AppDataDirectory, name);

        Dictionary<string, string> Load()
        {
            var d = new Dictionary<string, string>();
            if (!File.Exists(PathName)) return d;
            foreach (var line in File.ReadAllLines(PathName))
            {
                var p = line.Split(' ');
                if (p.Length == 2) d[Decode(p[0])] = Decode(p[1]);
            }
            return d;
        }

        void Save(Dictionary<string, string> d)
        {
            var tmp = PathName + ".tmp";
            File.WriteAllLines(tmp, d.Select(kv => Encode(kv.Key) + " " + Encode(kv.Value)));
            if (File.Exists(PathName)) File.Delete(PathName);
            File.Move(tmp, PathName);
        }

        static string Encode(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
        static string Decode(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        public string Get(string key) { lock (this) return Load().TryGetValue(key, out var v) ? v : null; }

        public void Set(string key, string value)
        {
            lock (this) { var d = Load(); d[key] = value; Save(d); }
        }

        public bool Remove(string key)
        {
            lock (this) { var d = Load(); if (!d.Remove(key)) return false; Save(d); return true; }
        }
    }

    public static class Preferences
    {
        static readonly KeyValueFile store = new KeyValueFile("preferences.dat");
        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;
        /// <summary>
        /// A null value is stored as an empty string, so a later Get returns "" rather than the
        /// default. Xamarin.Essentials removes the key when the value is null.
        /// </summary>
        public static void Set(string key, string value) => store.Set(key, value);
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values go base64-encoded but unencrypted into a plain file, unlike Xamarin.Essentials,
        /// which protects them with the platform keychain or keystore.
        /// </summary>
        static readonly KeyValueFile store = new KeyValueFile("securestorage.dat");
        public static System.Threading.Tasks.Task<string> GetAsync(string key) => System.Threading.Tasks.Task.FromResult(store.Get(key));
        /// <summary>
        /// A null value is stored as an empty string here, whereas Xamarin.Essentials throws
        /// ArgumentNullException for it.
        /// </summary>
        public static System.Threading.Tasks.Task SetAsync(string key, string value) { store.Set(key, value); return System.Threading.Tasks.Task.CompletedTask; }
        public static bool Remove(string key) => store.Remove(key);
    }

    public static class AppInfo
    {
        /// <summary>
        /// Read from environment variables with fixed fallbacks, whereas Xamarin.Essentials reads
        /// the version and build of the installed app package.
        /// </summary>
        public static string VersionString => Environment.GetEnvironmentVariable("GALBERA_APP_VERSION") ?? "1.0.0";
        public static string BuildString => Environment.GetEnvironmentVariable("GALBERA_APP_BUILD") ?? "1";
    }

    public static class VersionTracking
    {
        const string LaunchedKey = "VersionTracking.LastVersion";
        static bool? firstLaunchEver;

        /// <summary>Reads whether a version was ever launched before, then records this one.</summary>
        public static void Track()
        {
            if (firstLaunchEver.HasValue) return;
            firstLaunchEver = Preferences.Get(LaunchedKey, null) == null;
            Preferences.Set(LaunchedKey, AppInfo.VersionString + "/" + AppInfo.BuildString);
        }

        public static bool IsFirstLaunchEver { get { Track(); return firstLaunchEver.Value; } }
    }

    public static class MainThread
    {
        /// <summary>Where main-thread work goes; a host with a UI loop may set it. Runs inline by default.</summary>
        public static Action<Action> Dispatcher { get; set; }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Dispatcher != null) Dispatcher(action); else action();
        }
    }
}
