/*
 * Builds a Xamarin.Forms page from its XAML markup and hides the bar that a hosting NavigationPage
 * would otherwise show.
 */
using Galbera.ServicingPortal.Mobile.Core.Services;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class VehicleCoverageView : ContentPage
    {
        public VehicleCoverageView()
        {
            InitializeComponent();
            // This attached property only has an effect when the page is shown inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
