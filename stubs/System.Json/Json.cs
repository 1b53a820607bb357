// Stand-in for System.Json (not served here): JsonValue/JsonPrimitive/JsonObject, ToString() writes real JSON.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace System.Json
{
    public abstract class JsonValue
    {
        /// <summary>
        /// Writes into a StringBuilder, whereas System.Json's JsonValue saves to a Stream or a
        /// TextWriter.
        /// </summary>
        public abstract void Save(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            Save(sb);
            return sb.ToString();
        }

        public static implicit operator JsonValue(string value) => value == null ? null : new JsonPrimitive(value);
        public static implicit operator JsonValue(bool value) => new JsonPrimitive(value);
        public static implicit operator JsonValue(int value) => new JsonPrimitive(value);
        public static implicit operator JsonValue(long value) => new JsonPrimitive(value);
        public static implicit operator JsonValue(double value) => new JsonPrimitive(value);
        public static implicit operator JsonValue(decimal value) => new JsonPrimitive(value);

        internal static void Write(StringBuilder sb, JsonValue value)
        {
            if (value == null) sb.Append("null"); else value.Save(sb);
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>
    /// Holds only string, bool, int, long, double or decimal, while System.Json's JsonPrimitive
    /// also accepts types such as char, DateTime, Guid and Uri.
    /// </summary>
    public class JsonPrimitive : JsonValue
    {
        readonly object value;

        public JsonPrimitive(string value) { this.value = value; }
        public JsonPrimitive(bool value) { this.value = value; }
        public JsonPrimitive(int value) { this.value = value; }
        public JsonPrimitive(long value) { this.value = value; }
        public JsonPrimitive(double value) { this.value = value; }
        public JsonPrimitive(decimal value) { this.value = value; }

        public object Value => value;

        public override void Save(StringBuilder sb)
        {
            switch (value)
            {
                case string s: WriteString(sb, s); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                default: sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
            }
        }
    }

    public class JsonObject : JsonValue, IEnumerable<KeyValuePair<string, JsonValue>>
    {
        readonly List<KeyValuePair<string, JsonValue>> items = new List<KeyValuePair<string, JsonValue>>();

        public JsonObject(params KeyValuePair<string, JsonValue>[] items)
        {
            foreach (var i in items) this[i.Key] = i.Value;
        }

        public JsonValue this[string key]
        {
            // A missing key makes First throw InvalidOperationException, whereas System.Json's
            // JsonObject throws KeyNotFoundException.
            get => items.First(i => i.Key == key).Value;
            set
            {
                var at = items.FindIndex(i => i.Key == key);
                if (at < 0) items.Add(new KeyValuePair<string, JsonValue>(key, value));
                else items[at] = new KeyValuePair<string, JsonValue>(key, value);
            }
        }

        public void Add(string key, JsonValue value)
        {
            if (ContainsKey(key)) throw new ArgumentException("An item with the same key has already been added: " + key);
            items.Add(new KeyValuePair<string, JsonValue>(key, value));
        }

        public bool ContainsKey(string key) => items.Any(i => i.Key == key);

        public override void Save(StringBuilder sb)
        {
            sb.Append('{');
            for (var i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, items[i].Key);
                sb.Append(':');
                Write(sb, items[i].Value);
            }
            sb.Append('}');
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
