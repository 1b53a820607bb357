/*
 * Extends the Xamarin.Forms DatePicker with bindable settings for a border (color and width), an
 * error state (visible flag, text and color) and a placeholder. Each setting is a static
 * BindableProperty registered by name, with a CLR property that only calls GetValue or SetValue.
 * Values set from XAML, styles, bindings or code therefore all go through the same store. The
 * class holds these values but draws nothing itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Constants;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// Defaults to a fixed hex color. TwoWay is only the default mode for bindings that don't
        /// state one.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomDatePicker), Color.FromHex("#00a2db"), BindingMode.TwoWay);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        /// <summary>
        /// With the OneWay default, a binding pushes the width in but changes never flow back to
        /// the source. The default width is 2.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CustomDatePicker), 2, BindingMode.OneWay);
        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        public static readonly BindableProperty IsBorderErrorVisibleProperty =
                  BindableProperty.Create(nameof(IsBorderErrorVisible),
                                  typeof(bool),
                                  typeof(CustomDatePicker),
                                  default(bool),
                                  BindingMode.TwoWay);
        public bool IsBorderErrorVisible
        {
            get { return (bool)GetValue(IsBorderErrorVisibleProperty); }
            // Keep setters to SetValue alone, because XAML and bindings write through the
            // BindableProperty and would skip any added logic.
            set
            {
                SetValue(IsBorderErrorVisibleProperty, value);
            }
        }
        public static readonly BindableProperty ErrorTextProperty =
                 BindableProperty.Create(nameof(ErrorText),
                                 typeof(string),
                                 typeof(CustomDatePicker),
                                 string.Empty,
                                 BindingMode.OneWay);
        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set
            {
                SetValue(ErrorTextProperty, value);
            }
        }
        public static readonly BindableProperty BorderErrorColorProperty = BindableProperty.Create(nameof(BorderErrorColor), typeof(Color), typeof(CustomDatePicker), Color.Transparent, BindingMode.TwoWay);
        public Color BorderErrorColor
        {
            get { return (Color)GetValue(BorderErrorColorProperty); }
            set { SetValue(BorderErrorColorProperty, value); }
        }


        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomDatePicker), string.Empty, BindingMode.TwoWay);
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }
    }
}
