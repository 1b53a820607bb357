/*
 * Xamarin.Forms page code-behind that loads its XAML layout, then hides the navigation bar.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class AddExistingAutoPolicyView : ContentPage
    {
        public AddExistingAutoPolicyView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
