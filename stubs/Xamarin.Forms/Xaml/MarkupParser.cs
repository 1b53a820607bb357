// Stand-in for Xamarin.Forms (not served here): parses "{Name positional, Key=Value, Key={Nested}}" markup extension strings.
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Xamarin.Forms.Xaml
{
    sealed class MarkupParser
    {
        readonly XamlLoader loader; readonly XamlServiceProvider sp;
        string s; int i;
        public MarkupParser(XamlLoader loader, XamlServiceProvider sp) { this.loader = loader; this.sp = sp; }

        public object Parse(string text)
        {
            s = text; i = 0;
            var value = ParseExtension();
            SkipWs();
            if (i < s.Length) throw new XamlParseException($"Unexpected '{s.Substring(i)}' after markup extension", sp.XmlLineInfo);
            return value;
        }

        void SkipWs() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        object ParseExtension()
        {
            if (s[i] != '{') throw new XamlParseException($"Markup extension expected in '{s}'", sp.XmlLineInfo);
            i++; SkipWs();
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != ',' && s[i] != '}') i++;
            var type = sp.ResolveExtension(s.Substring(start, i - start));
            if (!typeof(IMarkupExtension).IsAssignableFrom(type)) throw new XamlParseException($"{type.Name} is not a markup extension", sp.XmlLineInfo);
            var ext = (IMarkupExtension)Activator.CreateInstance(type);
            while (true)
            {
                SkipWs();
                if (i >= s.Length) throw new XamlParseException($"Missing '}}' in '{s}'", sp.XmlLineInfo);
                if (s[i] == '}') { i++; break; }
                if (s[i] == ',') { i++; continue; }
                string key = null;
                object value;
                if (s[i] == '{') value = ParseExtension();
                else
                {
                    value = ReadToken(true, out var quoted);
                    if (!quoted && i < s.Length && s[i] == '=')
                    {
                        key = ((string)value).Trim(); i++; SkipWs();
                        value = i < s.Length && s[i] == '{' ? ParseExtension() : ReadToken(false, out _);
                    }
                }
                Set(ext, key, value);
            }
            return ext.ProvideValue(sp);
        }

        // Reads up to ',' or '}' (or '=' for a key) at depth 0, honouring 'quotes' and \ escapes.
        string ReadToken(bool key, out bool quoted)
        {
            var sb = new StringBuilder(); quoted = false;
            SkipWs();
            if (i < s.Length && (s[i] == '\'' || s[i] == '"'))
            {
                var q = s[i++]; quoted = true;
                while (i < s.Length && s[i] != q) { if (s[i] == '\\' && i + 1 < s.Length) i++; sb.Append(s[i++]); }
                i++; SkipWs();
                return sb.ToString();
            }
            int depth = 0;
            while (i < s.Length)
            {
                var c = s[i];
                if (c == '\\' && i + 1 < s.Length) { sb.Append(s[i + 1]); i += 2; continue; }
                if (depth == 0 && (c == ',' || c == '}' || (key && c == '='))) break;
                if (c == '{') depth++;
                if (c == '}') depth--;
                sb.Append(c); i++;
            }
            return sb.ToString().Trim();
        }

        void Set(IMarkupExtension ext, string key, object value)
        {
            var type = ext.GetType();
            key = key ?? type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault()?.Name
                ?? throw new XamlParseException($"{type.Name} takes no positional argument", sp.XmlLineInfo);
            var p = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance)
                ?? throw new XamlParseException($"Cannot assign property \"{key}\": Property does not exist on {type.Name}", sp.XmlLineInfo);
            p.SetValue(ext, XamlConverter.Convert(value, p.PropertyType, ext, sp));
        }
    }
}
