// Stand-in for Microsoft.AppCenter (not served here): AppCenter, Analytics, Crashes record what the app sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly List<Type> started = new List<Type>();
        public static string AppSecret { get; private set; }
        public static string UserId { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            lock (started) started.AddRange(services.Where(s => !started.Contains(s)));
            // Crashes are only recorded in memory, in Errors, with the attachments from
            // GetErrorAttachments. The real SDK stores a crash and sends it to App Center the next
            // time the app starts.
            if (services.Contains(typeof(Crashes.Crashes))) Crashes.Crashes.Listen();
        }

        public static bool IsStarted(Type service) { lock (started) return started.Contains(service); }

        public static void SetUserId(string userId) => UserId = userId;
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class TrackedEvent
    {
        public string Name { get; set; }
        public IDictionary<string, string> Properties { get; set; }
        public string UserId { get; set; }
    }

    public class Analytics
    {
        static readonly List<TrackedEvent> events = new List<TrackedEvent>();
        public static IReadOnlyList<TrackedEvent> Events { get { lock (events) return events.ToList(); } }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(AppCenter.IsStarted(typeof(Analytics)));

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics))) return;
            var e = new TrackedEvent { Name = name, Properties = properties == null ? null : new Dictionary<string, string>(properties), UserId = AppCenter.UserId };
            lock (events) events.Add(e);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
        public Exception Exception { get; set; }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }
        public string ContentType { get; private set; }
        public byte[] Data { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { Data = Encoding.UTF8.GetBytes(text ?? ""), FileName = fileName, ContentType = "text/plain" };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class TrackedError
    {
        public Exception Exception { get; set; }
        public IDictionary<string, string> Properties { get; set; }
        public ErrorAttachmentLog[] Attachments { get; set; }
        public string UserId { get; set; }
    }

    public class Crashes
    {
        static readonly List<TrackedError> errors = new List<TrackedError>();
        public static IReadOnlyList<TrackedError> Errors { get { lock (errors) return errors.ToList(); } }

        /// <summary>Asked for attachments when a crash is reported; handled errors carry their own.</summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            if (!AppCenter.IsStarted(typeof(Crashes))) return;
            // A null attachments array is stored as an empty array. The properties are copied, so
            // later changes by the caller do not show up in what was recorded.
            var e = new TrackedError { Exception = exception, Properties = properties == null ? null : new Dictionary<string, string>(properties), Attachments = attachments ?? new ErrorAttachmentLog[0], UserId = AppCenter.UserId };
            lock (errors) errors.Add(e);
        }

        static bool listening;

        internal static void Listen()
        {
            if (listening) return;
            listening = true;
            AppDomain.CurrentDomain.UnhandledException += (s, a) =>
            {
                var ex = a.ExceptionObject as Exception;
                var logs = GetErrorAttachments?.Invoke(new ErrorReport { Exception = ex });
                lock (errors) errors.Add(new TrackedError { Exception = ex, Attachments = logs?.ToArray() ?? new ErrorAttachmentLog[0], UserId = AppCenter.UserId });
            };
        }
    }
}
