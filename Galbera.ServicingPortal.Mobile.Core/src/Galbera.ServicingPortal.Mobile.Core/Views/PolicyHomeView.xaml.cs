/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout and hides the navigation bar.
 */
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
	public partial class PolicyHomeView : ContentPage
    {
        public PolicyHomeView()
        {
            InitializeComponent();
            // This only takes effect when the page is shown inside a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
	}
}
