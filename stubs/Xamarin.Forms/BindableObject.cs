// Stand-in for Xamarin.Forms (not served here): BindableObject, BindableProperty, property values with defaults, callbacks, styles and bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; internal set; }
        internal bool IsAttached;
        internal ValidateValueDelegate ValidateValue;
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal BindingPropertyChangingDelegate PropertyChanging;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator)
        {
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            ReturnType = returnType ?? throw new ArgumentNullException(nameof(returnType));
            // A null declaring type is accepted in this stub, whereas Xamarin.Forms'
            // BindableProperty.Create throws ArgumentNullException for it.
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue) && TypeConversion.TryConvert(defaultValue, returnType, out var c))
                defaultValue = c;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue; PropertyChanged = propertyChanged; PropertyChanging = propertyChanging;
            CoerceValue = coerceValue; DefaultValueCreator = defaultValueCreator;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator) { IsAttached = true };

        internal object GetDefaultValue(BindableObject bindable) => DefaultValueCreator != null ? DefaultValueCreator(bindable) : DefaultValue;

        public override string ToString() => (DeclaringType?.Name + ".") + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal enum Origin { Default, Style, Local }
        internal sealed class Slot { public object Value; public Origin Origin; public BindingExpression Binding; public bool Inherited; }

        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
                propertyChanged: (b, o, n) => b.OnBindingContextPropertyChanged());

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty p, bool create)
        {
            if (!slots.TryGetValue(p, out var s) && create)
            {
                s = new Slot { Value = p.GetDefaultValue(this) };
                slots[p] = s;
            }
            return s;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (slots.TryGetValue(property, out var s)) return s.Value;
            if (property.DefaultValueCreator != null) return GetSlot(property, true).Value;
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty property) => slots.TryGetValue(property, out var s) && s.Origin != Origin.Default;

        public void SetValue(BindableProperty property, object value)
        {
            // This stub sets a read-only property as it would any other, whereas Xamarin.Forms
            // throws InvalidOperationException when SetValue is called with a read-only
            // BindableProperty rather than with its key.
            if (property == null) throw new ArgumentNullException(nameof(property));
            var s = GetSlot(property, true);
            if (s.Binding != null && (s.Binding.Mode == BindingMode.OneWay || s.Binding.Mode == BindingMode.OneTime)) RemoveBinding(property);
            SetValueCore(property, value, Origin.Local, fromBinding: false);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value) => SetValueCore(propertyKey.BindableProperty, value, Origin.Local, false);

        internal void SetValueFromStyle(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            if (s.Origin == Origin.Local || s.Binding != null) return;
            SetValueCore(property, value, Origin.Style, false);
        }

        internal void ClearValueFromStyle(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s) && s.Origin == Origin.Style) ClearValue(property);
        }

        internal void SetValueFromBinding(BindableProperty property, object value) => SetValueCore(property, value, Origin.Local, true);

        internal void SetValueCore(BindableProperty property, object value, Origin origin, bool fromBinding)
        {
            // Xamarin.Forms logs a warning and leaves the property unchanged when a value can't be
            // converted to the return type, null for a non-nullable value type included, whereas
            // this stub throws ArgumentException in both cases, except for a null from a binding,
            // which resets the property to its default.
            if (value != null && !property.ReturnType.IsInstanceOfType(value))
            {
                if (!TypeConversion.TryConvert(value, property.ReturnType, out var converted))
                    throw new ArgumentException($"Value of type {value.GetType()} is not valid for property {property} of type {property.ReturnType}");
                value = converted;
            }
            else if (value == null && property.ReturnType.IsValueType && Nullable.GetUnderlyingType(property.ReturnType) == null)
                value = fromBinding ? property.GetDefaultValue(this) : throw new ArgumentException($"null is not valid for {property}");
            if (property.CoerceValue != null) value = property.CoerceValue(this, value);
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            var s = GetSlot(property, true);
            s.Origin = origin;
            if (property == BindingContextProperty) s.Inherited = false;
            SetAndNotify(property, s, value, fromBinding);
        }

        void SetAndNotify(BindableProperty property, Slot s, object value, bool fromBinding)
        {
            var old = s.Value;
            bool same = Equals(old, value);
            if (!same)
            {
                property.PropertyChanging?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
                s.Value = value;
                OnPropertyChanged(property.PropertyName);
                property.PropertyChanged?.Invoke(this, old, value);
            }
            if (!fromBinding && s.Binding != null && (!same || s.Binding.Mode == BindingMode.OneWayToSource)) s.Binding.UpdateSource();
        }

        public void ClearValue(BindableProperty property)
        {
            if (!slots.TryGetValue(property, out var s)) return;
            s.Origin = Origin.Default;
            if (property == BindingContextProperty) { s.Inherited = true; SetAndNotify(property, s, (this as Element)?.Parent?.BindingContext, true); return; }
            SetAndNotify(property, s, property.GetDefaultValue(this), true);
        }

        public void ClearValue(BindablePropertyKey propertyKey) => ClearValue(propertyKey.BindableProperty);

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var s = GetSlot(targetProperty, true);
            s.Binding = new BindingExpression(this, targetProperty, binding);
            s.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s) && s.Binding != null) { s.Binding.Detach(); s.Binding = null; }
        }

        internal BindingBase GetBinding(BindableProperty property) => slots.TryGetValue(property, out var s) ? s.Binding?.Binding : null;

        internal object InheritedSourceForBindingContext => (this as Element)?.Parent?.BindingContext;

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            var s = bindable.GetSlot(BindingContextProperty, true);
            if (s.Origin != Origin.Default && !s.Inherited)
            {
                if (s.Binding != null) s.Binding.Apply(); // a bound BindingContext follows its parent's context
                return;
            }
            s.Inherited = true;
            if (ReferenceEquals(s.Value, value)) return;
            SetAndNotify(bindable, s, value);
        }

        static void SetAndNotify(BindableObject b, Slot s, object value) => b.SetAndNotify(BindingContextProperty, s, value, true);

        void OnBindingContextPropertyChanged()
        {
            foreach (var kv in new List<KeyValuePair<BindableProperty, Slot>>(slots))
                if (kv.Key != BindingContextProperty && kv.Value.Binding != null) kv.Value.Binding.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        protected void UnapplyBindings()
        {
            foreach (var s in slots.Values) s.Binding?.Detach();
        }

        protected void ApplyBindings()
        {
            foreach (var s in new List<Slot>(slots.Values)) s.Binding?.Apply();
        }
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
        public BindableProperty BindableProperty { get; }
    }
}
