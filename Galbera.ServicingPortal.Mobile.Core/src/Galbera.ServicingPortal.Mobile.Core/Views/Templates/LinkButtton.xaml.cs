/*
 * Declares a reusable content view with bindable ButtonText, Image and Command properties, stored
 * through GetValue and SetValue so pages can bind them. The paired XAML loaded by
 * InitializeComponent shows them and wires the command.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkButtton : ContentView
    {
        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(LinkButtton));

        /// <summary>
        /// Image is a string, and its bindable property is named ImageProperty to match, so XAML
        /// bindings address it as Image.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(LinkButtton));

        /// <summary>
        /// Accepts only CustomCommand values, not any ICommand.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(CustomCommand), typeof(LinkButtton));

        public LinkButtton()
        {
            InitializeComponent();
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public CustomCommand Command
        {
            get => (CustomCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
