// Stand-in for Xamarin.Forms (not served here): converts XAML attribute strings to property values (Color, Thickness, GridLength, ...).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    static class XamlConverter
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static double[] Doubles(string s, Type type)
        {
            var parts = s.Split(',');
            var values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, Inv, out values[i]))
                    throw new FormatException($"Cannot convert \"{s}\" into {type}");
            return values;
        }

        internal static object Convert(object value, Type type, object target, IServiceProvider sp)
        {
            if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            var implicitOp = value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Concat(type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (implicitOp != null) return implicitOp.Invoke(null, new[] { value });
            if (!(value is string s))
            {
                if (TypeConversion.TryConvert(value, type, out var r)) return r;
                if (type == typeof(string)) return value.ToString();
                throw new FormatException($"Cannot convert {value.GetType()} into {type}");
            }
            s = s.Trim();
            if (type == typeof(object) || type == typeof(string)) return s;
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            // A non-numeric string such as Large becomes a named font size for any double target
            // here. Xamarin.Forms does this only where a property carries FontSizeConverter, and
            // any other double property rejects the name.
            if (type == typeof(double) && !double.TryParse(s, NumberStyles.Float, Inv, out _) && Enum.TryParse<NamedSize>(s, out var named))
                return Device.GetNamedSize(named, target is Element el ? el.GetType() : typeof(Label));
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(s, type, Inv);
            if (type == typeof(Color) || type == typeof(Brush) || type == typeof(SolidColorBrush))
            {
                Color c;
                // Only a #-prefixed hex value or the name of a static Color member is accepted
                // here. The Xamarin.Forms color converter also reads functional forms such as
                // rgb(...) and hsl(...).
                if (s.StartsWith("#")) c = Color.FromHex(s);
                else if (typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) is FieldInfo f) c = (Color)f.GetValue(null);
                else if (typeof(Color).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) is PropertyInfo p) c = (Color)p.GetValue(null);
                else throw new FormatException($"Cannot convert \"{s}\" into {typeof(Color)}");
                return type == typeof(Color) ? (object)c : new SolidColorBrush(c);
            }
            if (type == typeof(Thickness))
            {
                var d = Doubles(s, type);
                switch (d.Length)
                {
                    case 1: return new Thickness(d[0]);
                    case 2: return new Thickness(d[0], d[1]);
                    case 4: return new Thickness(d[0], d[1], d[2], d[3]);
                }
            }
            if (type == typeof(CornerRadius))
            {
                var d = Doubles(s, type);
                if (d.Length == 1) return new CornerRadius(d[0]);
                if (d.Length == 4) return new CornerRadius(d[0], d[1], d[2], d[3]);
            }
            if (type == typeof(GridLength))
            {
                if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : Doubles(s.TrimEnd('*'), type)[0], GridUnitType.Star);
                return new GridLength(Doubles(s, type)[0]);
            }
            if (type == typeof(Rectangle))
            {
                var d = Doubles(s, type);
                if (d.Length == 4) return new Rectangle(d[0], d[1], d[2], d[3]);
            }
            if (type == typeof(Point))
            {
                var d = Doubles(s, type);
                if (d.Length == 2) return new Point(d[0], d[1]);
            }
            if (type == typeof(Size))
            {
                var d = Doubles(s, type);
                if (d.Length == 2) return new Size(d[0], d[1]);
            }
            if (type == typeof(ImageSource) || type == typeof(FileImageSource) || type == typeof(UriImageSource))
                return Uri.TryCreate(s, UriKind.Absolute, out var img) && img.Scheme != "file" ? ImageSource.FromUri(img) : ImageSource.FromFile(s);
            if (type == typeof(WebViewSource) || type == typeof(UrlWebViewSource)) return new UrlWebViewSource { Url = s };
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(Type)) return sp?.GetService(typeof(IXamlTypeResolver)) is IXamlTypeResolver tr ? tr.Resolve(s, sp) : throw new FormatException($"Cannot resolve type {s}");
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, Inv);
            if (type == typeof(DateTime)) return DateTime.Parse(s, Inv);
            if (type == typeof(IVisual))
                return typeof(VisualMarker).GetProperty(s, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? throw new FormatException($"Unknown Visual {s}");
            if (type.Name == "ButtonContentLayout" && type.GetNestedType("ImagePosition") is Type position)
            {
                var parts = s.Split(',');
                return Activator.CreateInstance(type, Enum.Parse(position, parts[0].Trim(), true), parts.Length > 1 ? Doubles(parts[1], type)[0] : 10);
            }
            if (type == typeof(IList<string>) || type == typeof(List<string>)) return s.Split(',').Select(x => x.Trim()).ToList();
            // a static member of the type named by the string: LayoutOptions.CenterAndExpand, Keyboard.Numeric, Easing.Linear ...
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            // Only the bare member name matches here. The dedicated Xamarin.Forms converters, such
            // as the one for LayoutOptions, also accept the type-qualified form, for example
            // LayoutOptions.Center.
            if (type.GetField(s, statics) is FieldInfo sf && type.IsAssignableFrom(sf.FieldType)) return sf.GetValue(null);
            if (type.GetProperty(s, statics) is PropertyInfo spi && type.IsAssignableFrom(spi.PropertyType)) return spi.GetValue(null);
            var converter = TypeDescriptor.GetConverter(type);
            if (converter != null && converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(s);
            throw new FormatException($"Cannot convert \"{s}\" into {type}");
        }
    }
}
