/*
 * Page code-behind that builds its XAML layout and hides the navigation bar.
 */
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class SignInView : ContentPage
    {
        public SignInView()
        {
            InitializeComponent();

            // Only has a visible effect when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
