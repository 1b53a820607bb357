/*
 * Code-behind for a page that loads its XAML-defined layout, then hides the navigation bar when
 * hosted in a NavigationPage.
 */
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class CaUserCancelledPolicyBlockView : ContentPage
    {

        public CaUserCancelledPolicyBlockView()
        {
            InitializeComponent();
            // With the bar hidden, the page shows no navigation-bar back button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
