// Stand-in for Xamarin.Forms.Platform.Android (not served here): the renderer base classes the head's renderers derive from.
// A renderer is an Android ViewGroup holding its element; element property changes reach OnElementPropertyChanged.
using System;
using System.ComponentModel;
using System.Globalization;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        AViewGroup ViewGroup { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;
        public AViewGroup ViewGroup => this;
        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null) oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null) SetElement(null);
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        /// <summary>
        /// This stub only stores the control, whereas Xamarin.Forms' SetNativeControl also adds the
        /// control as a child view of the renderer.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    // Entry, Editor and DatePicker show their element in an EditText, kept in step with the element's properties.
    public abstract class EditTextRenderer<TView> : ViewRenderer<TView, EditText> where TView : View
    {
        protected EditTextRenderer(Context context) : base(context) { }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null) SetNativeControl(CreateNativeControl());
                UpdateControl();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null) UpdateControl();
        }

        protected abstract void UpdateControl();
    }

    public class EntryRenderer : EditTextRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override void UpdateControl()
        {
            if (Control.Text != Element.Text) Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
        }
    }

    public class EditorRenderer : EditTextRenderer<Editor>
    {
        public EditorRenderer(Context context) : base(context) { }

        protected override void UpdateControl()
        {
            if (Control.Text != Element.Text) Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
        }
    }

    public class DatePickerRenderer : EditTextRenderer<DatePicker>
    {
        public DatePickerRenderer(Context context) : base(context) { }

        protected override void UpdateControl()
        {
            var text = Element.Date.ToString(Element.Format, CultureInfo.CurrentCulture);
            if (Control.Text != text) Control.Text = text;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    // The frame's card: its background is a GradientDrawable carrying the frame's colour and corners.
    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context) { }

        /// <summary>
        /// Control is the renderer itself, a plain ViewGroup, whereas in Xamarin.Forms this
        /// AppCompat FrameRenderer is itself an Android CardView.
        /// </summary>
        protected AViewGroup Control => this;

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            if (e.NewElement != null && !(Background is GradientDrawable)) Background = new GradientDrawable();
            base.OnElementChanged(e);
        }
    }

    /// <summary>
    /// This stub only holds its element, whereas Xamarin.Forms' AppCompat TabbedPageRenderer builds
    /// the tabs and the pager that show the child pages.
    /// </summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context) { }
    }
}
