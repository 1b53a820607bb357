/*
 * Declares a reusable content view whose Text, Command, IsBusy and Color are bindable properties.
 * Each getter and setter reads and writes through GetValue and SetValue, so bindings and styles
 * see every change. How the values are drawn is set in the paired XAML that InitializeComponent
 * loads.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonWithIndicator : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonWithIndicator));

        /// <summary>
        /// Typed as CustomCommand, not ICommand, so only that command type can be assigned or bound
        /// here.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(CustomCommand), typeof(ButtonWithIndicator));

        /// <summary>
        /// With no default value given, IsBusy starts out false.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ButtonWithIndicator));

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ButtonWithIndicator));

        public ButtonWithIndicator()
        {
            InitializeComponent();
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

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
