/*
 * Xamarin.Forms list cell whose layout and bindings come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncomingMessageViewCell : ViewCell
    {
        public IncomingMessageViewCell()
        {
            // Builds the XAML-declared layout, without which the cell would show nothing.
            InitializeComponent();
        }
    }
}
