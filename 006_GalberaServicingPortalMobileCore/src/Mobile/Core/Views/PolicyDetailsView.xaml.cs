using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class PolicyDetailsView : ContentPage
    {
        public PolicyDetailsView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
