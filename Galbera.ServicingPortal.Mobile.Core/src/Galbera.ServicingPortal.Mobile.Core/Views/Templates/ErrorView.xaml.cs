/*
 * A Xamarin.Forms content view that exposes one bindable string, Message, stored in the
 * bindable-property system so callers can bind or set it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    public partial class ErrorView : ContentView
    {
        /// <summary>
        /// Defaults to null and one-way binding, with no validation or change callbacks, so any
        /// string is accepted.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(string), typeof(ErrorView), null, BindingMode.OneWay, null, null, null, null, null);

        public ErrorView()
        {
            InitializeComponent();
        }

        public string Message
        {
            get
            {
                // Reads from the property store, so values set via bindings are returned.
                return (string)(base.GetValue(MessageProperty));
            }
            set
            {
                base.SetValue(MessageProperty, value);
            }
        }
    }
}
