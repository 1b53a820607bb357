/*
 * Code-behind for a XAML-compiled page that loads its markup, then hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerServiceView : ContentPage
    {
        public CustomerServiceView()
        {
            InitializeComponent();
            // The flag only matters when this page is hosted inside a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
