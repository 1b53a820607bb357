/*
 * Defines a Xamarin.Forms page that builds its XAML-declared content, then hides the navigation
 * bar.
 */
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class ContactUsView : ContentPage
    {
        public ContactUsView()
        {
            InitializeComponent();

            // Takes effect only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
