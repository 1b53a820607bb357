/*
 * Code-behind for a compiled-XAML page; the constructor builds its layout and hides the navigation
 * bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Effects;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingDashBoardView : ContentPage
    {
        public BillingDashBoardView()
        {
            InitializeComponent();
            // Takes effect only when this page is hosted in a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
