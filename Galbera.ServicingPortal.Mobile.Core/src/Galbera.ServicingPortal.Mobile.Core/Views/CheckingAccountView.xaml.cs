/*
 * Builds a Xamarin.Forms page from its XAML markup and hides the navigation bar on it.
 */
using Galbera.ServicingPortal.Mobile.Core.Behaviours;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class CheckingAccountView : ContentPage
    {
        public CheckingAccountView()
        {
            InitializeComponent();

            // Takes effect only when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
