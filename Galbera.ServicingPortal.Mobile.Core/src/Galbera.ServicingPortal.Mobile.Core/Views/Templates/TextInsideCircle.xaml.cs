/*
 * Code-behind for a content view that loads its compiled XAML layout and exposes one bindable
 * string property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextInsideCircle : ContentView
    {
        /// <summary>
        /// Defaults to null and binds one way, so values flow from the binding source into the view
        /// but not back.
        /// </summary>
        public static readonly BindableProperty SerialNumberProperty =
            BindableProperty.Create(nameof(SerialNumber), typeof(string), typeof(TextInsideCircle), null, BindingMode.OneWay);

        public string SerialNumber
        {
            get { return (string)GetValue(SerialNumberProperty); }
            set { SetValue(SerialNumberProperty, value); }
        }

        public TextInsideCircle()
        {
            InitializeComponent();
        }
    }
}
