/*
 * Declares a reusable content view with bindable ImageSource, Text and Command properties. Every
 * accessor goes through GetValue and SetValue, so values set by bindings, styles or code all land
 * in the same store. The layout, including any arrow, comes from the paired XAML that
 * InitializeComponent loads.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonWithRightArrow : ContentView
    {
        /// <summary>
        /// A plain string, not Xamarin's ImageSource type, so bound values must be text.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(ButtonWithRightArrow));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonWithRightArrow));

        /// <summary>
        /// Only CustomCommand instances fit this property.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(CustomCommand), typeof(ButtonWithRightArrow));

        public ButtonWithRightArrow()
        {
            InitializeComponent();
        }

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public CustomCommand Command
        {
            get => (CustomCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
