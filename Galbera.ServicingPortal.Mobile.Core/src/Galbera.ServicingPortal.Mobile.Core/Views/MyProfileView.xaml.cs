/*
 * Code-behind that loads this page's XAML layout and hides the navigation bar when the page is
 * shown inside a NavigationPage.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class MyProfileView : ContentPage
    {
        public MyProfileView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
