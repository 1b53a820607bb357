/*
 * Declares the bindable properties of a circular progress control as a Xamarin.Forms View. The
 * class holds no drawing, animation or validation code of its own. Each CLR property is a thin
 * wrapper over GetValue and SetValue. Values set in XAML, by data binding or in code therefore all
 * land in the same BindableProperty store and raise the usual property-change notifications.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public class XFCircleProgress : View
    {
        /// <summary>
        /// The default range runs from 0 (MinimunProperty) to 100. Nothing here checks that Minimun
        /// stays below Maximum or that Value falls between them, so a Value of 150 with the
        /// defaults is stored as is.
        /// </summary>
        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(int), typeof(XFCircleProgress), 100);

        public static readonly BindableProperty MinimunProperty =
            BindableProperty.Create(nameof(Minimun), typeof(int), typeof(XFCircleProgress), 0);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(XFCircleProgress), 0);

        public static readonly BindableProperty BackColorProperty =
            BindableProperty.Create(nameof(BackColor), typeof(Color), typeof(XFCircleProgress), Color.LightGray);

        public static readonly BindableProperty ForeColorProperty =
            BindableProperty.Create(nameof(ForeColor), typeof(Color), typeof(XFCircleProgress), Color.Black);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(XFCircleProgress), Color.Black);

        /// <summary>
        /// BarHeight and TextSize both default to 20 as a double. The 20d literal matters because
        /// BindableProperty.Create checks the default against the declared type, and a boxed int 20
        /// would not match typeof(double).
        /// </summary>
        public static readonly BindableProperty BarHeightProperty =
            BindableProperty.Create(nameof(BarHeight), typeof(double), typeof(XFCircleProgress), 20d);

        /// <summary>
        /// AnimationDuration is stored as an int with a default of 1000, and no range check is
        /// applied to it.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(int), typeof(XFCircleProgress), 1000);

        public static readonly BindableProperty TextSizeProperty =
            BindableProperty.Create(nameof(TextSize), typeof(double), typeof(XFCircleProgress), 20d);

        /// <summary>
        /// TextFont defaults to null, so code reading it can get null. Text starts as string.Empty
        /// and is null only if a caller sets it so.
        /// </summary>
        public static readonly BindableProperty TextFontProperty =
            BindableProperty.Create(nameof(TextFont), typeof(string), typeof(XFCircleProgress), null);

        public static readonly BindableProperty TextMarginProperty =
            BindableProperty.Create(nameof(TextMargin), typeof(double), typeof(XFCircleProgress), 0d);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(XFCircleProgress), string.Empty);

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public int Minimun
        {
            get => (int)GetValue(MinimunProperty);
            set => SetValue(MinimunProperty, value);
        }

        /// <summary>
        /// Value is an int like the bounds, so fractional progress such as 42.5 cannot be held. The
        /// getter unboxes with a direct cast, which relies on the property having been created with
        /// typeof(int).
        /// </summary>
        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Color BackColor
        {
            get => (Color)GetValue(BackColorProperty);
            set => SetValue(BackColorProperty, value);
        }

        public Color ForeColor
        {
            get => (Color)GetValue(ForeColorProperty);
            set => SetValue(ForeColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double BarHeight
        {
            get => (double)GetValue(BarHeightProperty);
            set => SetValue(BarHeightProperty, value);
        }

        public int AnimationDuration
        {
            get => (int)GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        public double TextSize
        {
            get => (double)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        public string TextFont
        {
            get => (string)GetValue(TextFontProperty);
            set => SetValue(TextFontProperty, value);
        }

        public double TextMargin
        {
            get => (double)GetValue(TextMarginProperty);
            set => SetValue(TextMarginProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
