/*
 * Declares a reusable content view whose text, colours, height, image and command are bindable
 * properties, so each page can restyle one shared rounded button. Every accessor goes through
 * GetValue and SetValue, so bindings and change notification apply. The paired XAML loaded by
 * InitializeComponent uses the values.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonWithRoundedCorners : ContentView
    {
        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(ButtonWithRoundedCorners));

        /// <summary>
        /// The colour properties get no explicit default, so they hold the Color struct's default
        /// until a page sets them.
        /// </summary>
        public static readonly BindableProperty ButtonTextColorProperty =
            BindableProperty.Create(nameof(ButtonTextColor), typeof(Color), typeof(ButtonWithRoundedCorners));

        public static readonly BindableProperty ButtonBackgroundColorProperty =
            BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(ButtonWithRoundedCorners));

        /// <summary>
        /// Defaults to -1, the value Xamarin.Forms treats as no height request, so the layout
        /// chooses the height unless a page sets one; setting 48, for example, asks for 48 units.
        /// </summary>
        public static readonly BindableProperty ButtonHeightRequestProperty =
            BindableProperty.Create(nameof(ButtonHeightRequest), typeof(double), typeof(ButtonWithRoundedCorners), -1d);

        /// <summary>
        /// The image is given as a string, not as an ImageSource object.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(ButtonWithRoundedCorners));

        /// <summary>
        /// Only CustomCommand instances can be assigned or bound.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(CustomCommand), typeof(ButtonWithRoundedCorners));

        public ButtonWithRoundedCorners()
        {
            InitializeComponent();
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public Color ButtonTextColor
        {
            get => (Color)GetValue(ButtonTextColorProperty);
            set => SetValue(ButtonTextColorProperty, value);
        }

        public Color ButtonBackgroundColor
        {
            get => (Color)GetValue(ButtonBackgroundColorProperty);
            set => SetValue(ButtonBackgroundColorProperty, value);
        }

        public double ButtonHeightRequest
        {
            get => (double)GetValue(ButtonHeightRequestProperty);
            set => SetValue(ButtonHeightRequestProperty, value);
        }

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public CustomCommand Command
        {
            get => (CustomCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
