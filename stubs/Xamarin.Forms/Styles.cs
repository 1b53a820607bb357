// Stand-in for Xamarin.Forms (not served here): ResourceDictionary, Style/Setter, Behavior, Effect, DataTemplate, ContentPropertyAttribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();
        internal event EventHandler ValuesChanged;

        public ResourceDictionary()
        {
            merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.OldItems ?? new object[0]) d.ValuesChanged -= OnMergedChanged;
                foreach (ResourceDictionary d in e.NewItems ?? new object[0]) d.ValuesChanged += OnMergedChanged;
                OnValuesChanged();
            };
        }

        void OnMergedChanged(object sender, EventArgs e) => OnValuesChanged();
        void OnValuesChanged() => ValuesChanged?.Invoke(this, EventArgs.Empty);

        public ICollection<ResourceDictionary> MergedDictionaries => merged;
        /// <summary>
        /// Source and MergedWith only store what is assigned and load nothing, unlike
        /// Xamarin.Forms, where assigning MergedWith creates an instance of that type to merge and
        /// Source loads a dictionary.
        /// </summary>
        public Uri Source { get; set; }
        public Type MergedWith { get; set; }

        public object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set { inner[key] = value; OnValuesChanged(); }
        }

        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        public int Count => inner.Count;
        public bool IsReadOnly => false;

        public void Add(string key, object value)
        {
            if (inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            inner.Add(key, value);
            OnValuesChanged();
        }
        /// <summary>
        /// This stub ignores Class and writes through the indexer, so a second implicit style for
        /// the same type silently replaces the first; Xamarin.Forms throws on that duplicate key
        /// and collects class styles in a list under a separate key.
        /// </summary>
        public void Add(Style style) => this[style.TargetType.FullName] = style;
        public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public void Clear() { inner.Clear(); OnValuesChanged(); }
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        public bool ContainsKey(string key) => inner.ContainsKey(key);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        public bool Remove(string key) { var r = inner.Remove(key); if (r) OnValuesChanged(); return r; }
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // Own keys first, then merged dictionaries (the last merged wins).
        public bool TryGetValue(string key, out object value)
        {
            if (inner.TryGetValue(key, out value)) return true;
            foreach (var d in merged.Reverse())
                if (d != null && d.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType)); }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public string Class { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        IEnumerable<Setter> AllSetters() => (BasedOn?.AllSetters() ?? Enumerable.Empty<Setter>()).Concat(Setters);

        /// <summary>
        /// The Behaviors list is never attached here, unlike Xamarin.Forms, whose Style attaches
        /// its behaviors and triggers when it is applied.
        /// </summary>
        internal void Apply(BindableObject target)
        {
            if (!TargetType.IsInstanceOfType(target))
                throw new InvalidOperationException($"Style TargetType {TargetType.FullName} is not compatible with element target type {target.GetType().FullName}");
            foreach (var s in AllSetters()) s.Apply(target);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var s in AllSetters()) s.Unapply(target);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// TargetName is stored but never read by Apply or Unapply in this stub.
        /// </summary>
        public string TargetName { get; set; }

        internal void Apply(BindableObject target)
        {
            if (Property == null) return;
            if (Value is BindingBase b) target.SetBinding(Property, b);
            else if (Value is Internals.DynamicResource dr && target is Element e) e.SetDynamicResource(Property, dr.Key);
            else target.SetValueFromStyle(Property, Value);
        }

        internal void Unapply(BindableObject target)
        {
            if (Property == null) return;
            if (Value is BindingBase) target.RemoveBinding(Property);
            else if (Value is Internals.DynamicResource && target is Element e) e.RemoveDynamicResource(Property);
            target.ClearValueFromStyle(Property);
        }
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        internal Behavior(Type associatedType) { AssociatedType = associatedType; }
        protected Type AssociatedType { get; }
        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            // A null bindable fails this type check and gives InvalidOperationException here,
            // where Xamarin.Forms throws ArgumentNullException first.
            if (!AssociatedType.IsInstanceOfType(bindable)) throw new InvalidOperationException("bindable not an instance of AssociatedType");
            OnAttachedTo(bindable);
        }
        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public abstract class Effect
    {
        internal Effect() { }
        public Element Element { get; internal set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; internal set; }
        internal void AttachTo(Element element) { Element = element; IsAttached = true; OnAttached(); }
        internal void DetachFrom(Element element) { OnDetached(); IsAttached = false; Element = null; }
        protected virtual void OnAttached() { }
        protected virtual void OnDetached() { }
        /// <summary>
        /// Every name becomes a RoutingEffect with no lookup, unlike Xamarin.Forms, which resolves
        /// a registered platform effect by name and falls back to an empty effect when none is
        /// found.
        /// </summary>
        public static Effect Resolve(string name) => new RoutingEffect(name);
    }

    public class RoutingEffect : Effect
    {
        protected internal RoutingEffect(string effectId) { ResolveId = effectId; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) { ShortName = name; }
        public string ShortName { get; }
    }

    public class DataTemplate
    {
        readonly Func<object> loadTemplate;
        public DataTemplate() { }
        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { Type = type; }
        public DataTemplate(Func<object> loadTemplate) { this.loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        public Type Type { get; }
        public Func<object> LoadTemplate => loadTemplate;
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();
        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public void SetValue(BindableProperty property, object value) => Values[property] = value;
        public void SetBinding(BindableProperty property, BindingBase binding) => Bindings[property] = binding;

        public object CreateContent()
        {
            if (loadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
            var content = loadTemplate();
            if (content is BindableObject bo)
            {
                foreach (var kv in Values) bo.SetValue(kv.Key, kv.Value);
                foreach (var kv in Bindings) bo.SetBinding(kv.Key, kv.Value);
            }
            return content;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }
}

namespace Xamarin.Forms.Internals
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration) action(item);
        }

        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item)
        {
            int i = 0;
            foreach (T element in enumerable) { if (Equals(element, item)) return i; i++; }
            return -1;
        }
    }

    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }
        public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }
        public bool AllMembers;
        public bool Conditional;
    }
}
