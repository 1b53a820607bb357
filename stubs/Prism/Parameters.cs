// Stand-in for Prism (not served here): ParametersBase (Prism.Common), NavigationParameters and DialogParameters with query-string parsing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Prism.Common
{
    /// <summary>
    /// Parameters are kept as an ordered list of key/value pairs that allows duplicate keys,
    /// matched by ordinal, case-sensitive comparison. The query constructor splits on '&amp;' and
    /// on the first '=', URL-decoding both sides, and a piece with no '=' gets a null value.
    /// Lookups convert stored values to the requested type by enum parsing or Convert.ChangeType.
    /// GetValue gives default when conversion fails or the key is absent.
    /// </summary>
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase() { }

        protected ParametersBase(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                if (index < 0) Add(WebUtility.UrlDecode(pair), null);
                else Add(WebUtility.UrlDecode(pair.Substring(0, index)), WebUtility.UrlDecode(pair.Substring(index + 1)));
            }
        }

        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                    if (string.Compare(entry.Key, key, StringComparison.Ordinal) == 0) return entry.Value;
                return null;
            }
        }

        public int Count => _entries.Count;

        public IEnumerable<string> Keys => _entries.Select(e => e.Key);

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => string.Compare(e.Key, key, StringComparison.Ordinal) == 0);

        public T GetValue<T>(string key) => TryGetValue<T>(key, out var value) ? value : default(T);

        public IEnumerable<T> GetValues<T>(string key)
        {
            foreach (var entry in _entries)
                if (string.Compare(entry.Key, key, StringComparison.Ordinal) == 0 && TryConvert<T>(entry.Value, out var value)) yield return value;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
                if (string.Compare(entry.Key, key, StringComparison.Ordinal) == 0) return TryConvert(entry.Value, out value);
            value = default(T);
            return false;
        }

        private static bool TryConvert<T>(object source, out T value)
        {
            value = default(T);
            if (source == null) return true;
            if (source is T typed) { value = typed; return true; }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                value = (T)(type.IsEnum ? Enum.Parse(type, source.ToString()) : Convert.ChangeType(source, type));
                return true;
            }
            catch (Exception) { return false; }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _entries.Count == 0 ? string.Empty
            : "?" + string.Join("&", _entries.Select(e => WebUtility.UrlEncode(e.Key) + "=" + WebUtility.UrlEncode(e.Value?.ToString())));
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; }
        int Count { get; }
        IEnumerable<string> Keys { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : Common.ParametersBase, INavigationParameters
    {
        public NavigationParameters() { }

        public NavigationParameters(string query) : base(query) { }
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters
    {
        int Count { get; }
        IEnumerable<string> Keys { get; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        IEnumerable<T> GetValues<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : Common.ParametersBase, IDialogParameters
    {
        public DialogParameters() { }

        public DialogParameters(string query) : base(query) { }
    }
}
