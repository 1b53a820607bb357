/*
 * Code-behind for a compiled XAML view that exposes one bindable Command property, so markup can
 * bind a CustomCommand to the view.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionLost : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(CustomCommand), typeof(ConnectionLost));

        public ConnectionLost() 
            : base()
        {
            // Loads the compiled XAML layout; named elements from the markup exist only after this
            // call.
            InitializeComponent();
        }

        public CustomCommand Command
        {
            get => (CustomCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
