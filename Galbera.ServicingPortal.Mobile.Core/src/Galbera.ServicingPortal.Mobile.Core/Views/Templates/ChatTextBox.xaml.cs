/*
 * Declares four bindable properties on a reusable chat input view so a hosting page can bind its
 * placeholder, text, image and command, and the constructor loads the view's compiled XAML.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatTextBox : ContentView
    {
        /// <summary>
        /// Defaults to TwoWay, so a binding pushes changes back to its source unless the page sets
        /// another mode; the default value is null.
        /// </summary>
        public static readonly BindableProperty ChatPlaceholderProperty = BindableProperty.Create(
            propertyName: "ChatPlaceholder",
            returnType: typeof(string),
            declaringType: typeof(ChatTextBox),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// With the TwoWay default, text changed on this property flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty ChatTextProperty = BindableProperty.Create(
            propertyName: "ChatText",
            returnType: typeof(string),
            declaringType: typeof(ChatTextBox),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Held as a plain string, not a Xamarin.Forms ImageSource, so whatever binds to it
        /// receives the raw string.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            propertyName: "ImageSource",
            returnType: typeof(string),
            declaringType: typeof(ChatTextBox),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Typed as CustomCommand rather than ICommand, so the bound value must be of that type.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(
                propertyName: "Command",
                returnType: typeof(CustomCommand),
                declaringType: typeof(ChatTextBox),
                defaultValue: default(CustomCommand),
                defaultBindingMode: BindingMode.TwoWay);

        public ChatTextBox()
        {
            // Builds the child controls declared in the XAML.
            InitializeComponent();
        }

        public string ChatPlaceholder
        {
            get => (string)GetValue(ChatPlaceholderProperty);
            // Bindings call SetValue directly and skip this setter, so logic added here would not
            // run for bound updates.
            set => SetValue(ChatPlaceholderProperty, value);
        }

        public string ChatText
        {
            get => (string)GetValue(ChatTextProperty);
            set => SetValue(ChatTextProperty, value);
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
