/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and hides the
 * navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentHistoryView : ContentPage
    {
        public PaymentHistoryView()
        {
            InitializeComponent();
            // The hidden bar only takes effect while this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
