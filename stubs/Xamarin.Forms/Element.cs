// Stand-in for Xamarin.Forms (not served here): Element tree, VisualElement, View, resource lookup, dynamic resources, implicit styles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public interface IElementController { IReadOnlyList<Element> LogicalChildren { get; } }
    public interface IResourcesProvider { bool IsResourcesCreated { get; } ResourceDictionary Resources { get; set; } }

    public abstract class Element : BindableObject, IElementController
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element), null);

        readonly List<Element> logicalChildren = new List<Element>();
        Dictionary<BindableProperty, string> dynamicResources;
        Element parent;

        protected Element()
        {
            var effects = new ObservableCollection<Effect>();
            effects.CollectionChanged += (s, e) =>
            {
                foreach (Effect x in e.OldItems ?? new Effect[0]) x.DetachFrom(this);
                foreach (Effect x in e.NewItems ?? new Effect[0]) x.AttachTo(this);
            };
            Effects = effects;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public IList<Effect> Effects { get; }
        public IReadOnlyList<Element> LogicalChildren => logicalChildren;
        public Element RealParent => parent;
        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public Element Parent
        {
            get => parent;
            set
            {
                if (ReferenceEquals(parent, value)) return;
                OnPropertyChanging();
                parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                OnParentSet();
                OnPropertyChanged();
            }
        }

        protected virtual void OnParentSet() => OnResourcesChanged();

        internal void AddLogicalChild(Element child)
        {
            if (child == null || logicalChildren.Contains(child)) return;
            logicalChildren.Add(child);
            child.Parent = this;
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !logicalChildren.Remove(child)) return;
            if (ReferenceEquals(child.Parent, this)) child.Parent = null;
            OnChildRemoved(child);
        }

        protected virtual void OnChildAdded(Element child) => ChildAdded?.Invoke(this, new ElementEventArgs(child));
        protected virtual void OnChildRemoved(Element child) => ChildRemoved?.Invoke(this, new ElementEventArgs(child));

        protected override void OnBindingContextChanged()
        {
            foreach (var child in logicalChildren.ToList()) SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        // Resource lookup: this element, then each parent, then Application.Current.Resources.
        internal static bool TryFindResource(Element start, string key, out object value)
        {
            for (var e = start; e != null; e = e.Parent)
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value)) return true;
            var app = Application.Current;
            if (app != null && !IsInTree(start, app) && app.IsResourcesCreated && app.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        static bool IsInTree(Element e, Element root) { for (; e != null; e = e.Parent) if (ReferenceEquals(e, root)) return true; return false; }

        public bool TryFindResource(string key, out object value) => TryFindResource(this, key, out value);

        public void SetDynamicResource(BindableProperty property, string key)
        {
            (dynamicResources ?? (dynamicResources = new Dictionary<BindableProperty, string>()))[property] = key;
            if (TryFindResource(this, key, out var v)) SetDynamicValue(property, v);
        }

        public void RemoveDynamicResource(BindableProperty property) => dynamicResources?.Remove(property);

        void SetDynamicValue(BindableProperty property, object v)
        {
            if (v is Color c && property.ReturnType == typeof(Brush)) v = new SolidColorBrush(c);
            SetValueCore(property, v, Origin.Local, false);
        }

        // Called when this element's resources, or those of an ancestor, may have changed.
        internal virtual void OnResourcesChanged()
        {
            if (dynamicResources != null)
                foreach (var kv in dynamicResources.ToList())
                    if (TryFindResource(this, kv.Value, out var v)) SetDynamicValue(kv.Key, v);
            foreach (var child in logicalChildren.ToList()) child.OnResourcesChanged();
        }

        internal IEnumerable<Element> Descendants()
        {
            foreach (var c in logicalChildren.ToList()) { yield return c; foreach (var d in c.Descendants()) yield return d; }
        }
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public abstract class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((NavigableElement)b).StyleChanged((Style)o, (Style)n));

        Style implicitStyle;

        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public virtual INavigation Navigation
        {
            get { for (Element e = this; e != null; e = e.Parent) if (e is Page p && !ReferenceEquals(p, this)) return p.Navigation; return null; }
        }

        void StyleChanged(Style oldStyle, Style newStyle)
        {
            oldStyle?.Unapply(this);
            if (newStyle != null) { implicitStyle?.Unapply(this); implicitStyle = null; newStyle.Apply(this); }
            else ApplyImplicitStyle();
        }

        internal override void OnResourcesChanged()
        {
            ApplyImplicitStyle();
            base.OnResourcesChanged();
        }

        void ApplyImplicitStyle()
        {
            if (Style != null) return;
            Style found = null;
            for (var t = GetType(); t != null && t != typeof(NavigableElement) && found == null; t = t.BaseType)
                if (TryFindResource(this, t.FullName, out var v) && v is Style s && (t == GetType() || s.ApplyToDerivedTypes)) found = s;
            if (ReferenceEquals(found, implicitStyle)) return;
            implicitStyle?.Unapply(this);
            implicitStyle = found;
            found?.Apply(this);
        }
    }

    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }

    public interface IVisual { }
    public static class VisualMarker
    {
        sealed class Marker : IVisual { }
        public static IVisual Default { get; } = new Marker();
        public static IVisual Material { get; } = new Marker();
        public static IVisual MatchParent { get; } = new Marker();
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public interface IVisualElementController : IElementController { void SendFocused(); void SendUnfocused(); }

    public class VisualElement : NavigableElement, IResourcesProvider, IVisualElementController
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleXProperty = BindableProperty.Create(nameof(ScaleX), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleYProperty = BindableProperty.Create(nameof(ScaleY), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty FlowDirectionProperty = BindableProperty.Create(nameof(FlowDirection), typeof(FlowDirection), typeof(VisualElement), FlowDirection.MatchParent);
        public static readonly BindableProperty VisualProperty = BindableProperty.Create(nameof(Visual), typeof(IVisual), typeof(VisualElement), VisualMarker.MatchParent);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);

        ResourceDictionary resources;

        public VisualElement()
        {
            Behaviors = new AttachedCollection<Behavior>(this);
        }

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && isEnabledCore; set => SetValue(IsEnabledProperty, value); }
        bool isEnabledCore = true;
        internal bool IsEnabledCore { set { if (isEnabledCore == value) return; isEnabledCore = value; OnPropertyChanged(nameof(IsEnabled)); } }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double ScaleX { get => (double)GetValue(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
        public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        /// <summary>
        /// Width and Height stay at -1 and X and Y stay at 0 in this stub, because nothing lays the
        /// element out. In Xamarin.Forms these are read-only bindable properties that the layout
        /// pass updates. They hold these same values there only until the element is first laid
        /// out.
        /// </summary>
        public double Width => -1;
        public double Height => -1;
        public double X => 0;
        public double Y => 0;
        public IList<Behavior> Behaviors { get; }

        public bool IsResourcesCreated => resources != null;
        public ResourceDictionary Resources
        {
            get { if (resources == null) { resources = new ResourceDictionary(); resources.ValuesChanged += OnOwnResourcesChanged; } return resources; }
            set
            {
                if (resources != null) resources.ValuesChanged -= OnOwnResourcesChanged;
                resources = value;
                if (resources != null) resources.ValuesChanged += OnOwnResourcesChanged;
                OnResourcesChanged();
            }
        }
        void OnOwnResourcesChanged(object sender, EventArgs e) => OnResourcesChanged();

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// When the element is enabled and visible, this stub sets IsFocused itself, raises Focused
        /// unless the element already had focus, and returns true. Xamarin.Forms instead sends a
        /// focus request to the platform renderer and returns the renderer's answer, so with no
        /// renderer attached it returns false and the element stays unfocused.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible) return false;
            SendFocused();
            return true;
        }
        /// <summary>
        /// This stub clears IsFocused and raises Unfocused directly, with no renderer involved.
        /// Xamarin.Forms asks the platform renderer to drop focus instead.
        /// </summary>
        public void Unfocus() => SendUnfocused();
        public void SendFocused() { if (IsFocused) return; SetValueCore(IsFocusedProperty, true, Origin.Local, false); Focused?.Invoke(this, new FocusEventArgs(this, true)); }
        public void SendUnfocused() { if (!IsFocused) return; SetValueCore(IsFocusedProperty, false, Origin.Local, false); Unfocused?.Invoke(this, new FocusEventArgs(this, false)); }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            var gestures = new ObservableCollection<IGestureRecognizer>();
            gestures.CollectionChanged += (s, e) =>
            {
                foreach (var x in (e.OldItems ?? new object[0]).OfType<Element>()) RemoveLogicalChild(x);
                foreach (var x in (e.NewItems ?? new object[0]).OfType<Element>()) AddLogicalChild(x);
            };
            GestureRecognizers = gestures;
        }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    // Attaches behaviours/triggers to their owner as they are added.
    public sealed class AttachedCollection<T> : ObservableCollection<T> where T : BindableObject, IAttachedObject
    {
        readonly BindableObject owner;
        public AttachedCollection(BindableObject owner) { this.owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); item.AttachTo(owner); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); item.DetachFrom(owner); }
        protected override void SetItem(int index, T item) { this[index].DetachFrom(owner); base.SetItem(index, item); item.AttachTo(owner); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var i in items) i.DetachFrom(owner); }
    }
}
