/*
 * Builds this page from its XAML markup and hides the navigation bar.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class BillingPaymentsView : ContentPage
    {
        public BillingPaymentsView()
        {
            InitializeComponent();

            // The setting applies only while the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
