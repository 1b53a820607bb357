/*
 * Code-behind that builds the page's compiled XAML layout and hides the navigation bar a hosting
 * NavigationPage would draw.
 */
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclesDetailsView : ContentPage
    {
        public VehiclesDetailsView()
        {
            InitializeComponent();
            // This is an attached property stored on the page itself, so it takes effect even
            // though no NavigationPage holds the page yet.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
