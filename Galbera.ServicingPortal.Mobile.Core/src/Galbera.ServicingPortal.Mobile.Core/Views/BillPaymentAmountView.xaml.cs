/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlFilePath("Views/BillPaymentAmountView.xaml")]
    public partial class BillPaymentAmountView : ContentPage
    {
        public BillPaymentAmountView()
        {
            InitializeComponent();
            // This takes effect only when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
