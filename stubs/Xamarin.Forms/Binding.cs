// Stand-in for Xamarin.Forms (not served here): Binding, BindingBase, IValueConverter and the binding engine (paths, modes, conversion).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        /// <summary>
        /// No check is made on path here, so a null, empty or whitespace path is accepted and later
        /// resolves to the source itself. Xamarin.Forms throws ArgumentNullException or
        /// ArgumentException from this constructor.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        /// <summary>
        /// In this stub these setters can be changed at any time, even after the binding has been
        /// applied to a target. Xamarin.Forms throws InvalidOperationException when an applied
        /// Binding is changed.
        /// </summary>
        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    internal sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        internal readonly BindingBase Binding;
        readonly List<(INotifyPropertyChanged obj, string name)> listened = new List<(INotifyPropertyChanged, string)>();
        bool applying;

        public BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
        {
            this.target = target; this.property = property; Binding = binding;
        }

        public BindingMode Mode => Binding.Mode == BindingMode.Default ? property.DefaultBindingMode : Binding.Mode;
        Binding B => Binding as Binding;
        string[] Parts => (B?.Path ?? ".").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();

        object Root => B?.Source ?? (property == BindableObject.BindingContextProperty ? target.InheritedSourceForBindingContext : target.BindingContext);

        public void Detach()
        {
            foreach (var (obj, _) in listened) obj.PropertyChanged -= OnSourceChanged;
            listened.Clear();
        }

        // Walks the path, listening on each part; returns false when a part can't be resolved.
        bool Resolve(out object owner, out string last, out object value)
        {
            Detach();
            var parts = Parts;
            object cur = Root; owner = null; last = null; value = null;
            if (cur == null) return false;
            for (int i = 0; i < parts.Length; i++)
            {
                if (cur is INotifyPropertyChanged npc) { npc.PropertyChanged += OnSourceChanged; listened.Add((npc, PartName(parts[i]))); }
                owner = cur; last = parts[i];
                if (!TryGet(cur, parts[i], out cur)) return false;
                if (cur == null && i < parts.Length - 1) return false;
            }
            value = cur;
            return true;
        }

        static string PartName(string part) { int k = part.IndexOf('['); return k < 0 ? part : k == 0 ? "Item" : part.Substring(0, k); }

        static bool TryGet(object obj, string part, out object value)
        {
            value = null;
            int k = part.IndexOf('[');
            string name = k < 0 ? part : part.Substring(0, k);
            if (name.Length > 0)
            {
                var pi = FindProperty(obj.GetType(), name);
                if (pi == null) return false;
                obj = pi.GetValue(obj);
            }
            if (k >= 0)
            {
                if (obj == null) return false;
                var idx = part.Substring(k + 1, part.IndexOf(']') - k - 1);
                if (obj is IList list && int.TryParse(idx, out var n)) { if (n >= list.Count) return false; obj = list[n]; }
                else if (obj is IDictionary dict) obj = dict.Contains(idx) ? dict[idx] : null;
                else
                {
                    var ip = obj.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == 1);
                    if (ip == null) return false;
                    obj = ip.GetValue(obj, new[] { System.Convert.ChangeType(idx, ip.GetIndexParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
                }
            }
            value = obj;
            return true;
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.GetIndexParameters().Length == 0) return pi;
            }
            return null;
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Mode == BindingMode.OneTime) return;
            var name = listened.FirstOrDefault(l => ReferenceEquals(l.obj, sender)).name;
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (name == "Item" && e.PropertyName.StartsWith("Item")))
                Device.BeginInvokeOnMainThread(Apply);
        }

        public void Apply()
        {
            if (applying) return;
            var mode = Mode;
            bool ok = Resolve(out _, out _, out var value);
            if (mode == BindingMode.OneWayToSource) { if (ok || Root != null) UpdateSource(); return; }
            applying = true;
            try { target.SetValueFromBinding(property, ok ? ToTarget(value) : (Binding.FallbackValue ?? property.GetDefaultValue(target))); }
            finally { applying = false; }
        }

        object ToTarget(object value)
        {
            if (B?.Converter != null) value = B.Converter.Convert(value, property.ReturnType, B.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == null && Binding.TargetNullValue != null) value = Binding.TargetNullValue;
            if (Binding.StringFormat != null && value != null) value = string.Format(Binding.StringFormat, value);
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
                return TypeConversion.TryConvert(value, property.ReturnType, out var c) ? c : property.GetDefaultValue(target);
            return value;
        }

        public void UpdateSource()
        {
            var mode = Mode;
            if ((mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) || applying) return;
            if (!Resolve(out var owner, out var last, out _) && owner == null) return;
            if (owner == null || last == null) return;
            var pi = FindProperty(owner.GetType(), last);
            if (pi == null || !pi.CanWrite || pi.SetMethod == null || !pi.SetMethod.IsPublic) return;
            object value = target.GetValue(property);
            if (B?.Converter != null) value = B.Converter.ConvertBack(value, pi.PropertyType, B.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value != null && !pi.PropertyType.IsInstanceOfType(value) && !TypeConversion.TryConvert(value, pi.PropertyType, out value)) return;
            if (value == null && pi.PropertyType.IsValueType && Nullable.GetUnderlyingType(pi.PropertyType) == null) return;
            applying = true;
            try { pi.SetValue(owner, value); }
            finally { applying = false; }
        }
    }

    internal static class TypeConversion
    {
        public static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value)) return true;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (under == typeof(string)) { result = value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString(); return true; }
                if (under.IsEnum)
                {
                    if (value is string s) { result = Enum.Parse(under, s, true); return true; }
                    result = Enum.ToObject(under, System.Convert.ChangeType(value, Enum.GetUnderlyingType(under), CultureInfo.InvariantCulture)); return true;
                }
                var op = FindImplicit(under, value.GetType());
                if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
                if (value is string str && str.Length == 0 && under.IsValueType) return false;
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under))
                {
                    result = System.Convert.ChangeType(value, under, value is string ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture); return true;
                }
                if (value is string text)
                {
                    var tc = TypeDescriptor.GetConverter(under);
                    if (tc != null && tc.CanConvertFrom(typeof(string))) { result = tc.ConvertFromInvariantString(text); return true; }
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is NotSupportedException) { }
            result = null;
            return false;
        }

        static MethodInfo FindImplicit(Type to, Type from)
        {
            foreach (var t in new[] { to, from })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        return m;
            return null;
        }
    }
}
