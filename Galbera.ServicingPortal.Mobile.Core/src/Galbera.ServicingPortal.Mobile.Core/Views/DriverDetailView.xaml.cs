/*
 * Code-behind for a XAML-compiled page that builds its markup and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverDetailView : ContentPage
    {
        public DriverDetailView()
        {
            InitializeComponent();

            // This attached property only has an effect while the page is hosted inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
