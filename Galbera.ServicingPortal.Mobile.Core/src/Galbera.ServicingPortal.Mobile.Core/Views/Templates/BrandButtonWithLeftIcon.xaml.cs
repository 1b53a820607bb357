/*
 * Code-behind for a compiled XAML content view that exposes an image source string, a text string
 * and a CustomCommand as bindable properties. Each CLR property only wraps GetValue and SetValue,
 * so bindings, styles and XAML attributes all go through the registered BindableProperty.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandButtonWithLeftIcon : ContentView
    {
        public BrandButtonWithLeftIcon()
        {
            InitializeComponent();
        }
        /// <summary>
        /// No default value is given, so ImageSource reads as null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(
                "ImageSource",
                typeof(string),
                typeof(BrandButtonWithLeftIcon));

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
        public static readonly BindableProperty TextProperty =
           BindableProperty.Create(
               "Text",
               typeof(string),
               typeof(BrandButtonWithLeftIcon)
               );
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Typed as CustomCommand rather than ICommand, so only that command type can be bound
        /// here.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
           BindableProperty.Create(
               "Command",
               typeof(CustomCommand),
               typeof(BrandButtonWithLeftIcon)
               );
        public CustomCommand Command
        {
            get => (CustomCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
