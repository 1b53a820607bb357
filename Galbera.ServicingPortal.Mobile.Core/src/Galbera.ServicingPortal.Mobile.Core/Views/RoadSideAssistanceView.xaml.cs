/*
 * Code-behind for a Xamarin.Forms page that builds its layout from the linked XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlFilePath("Views/RoadSideAssistanceView.xaml")]
    public partial class RoadSideAssistanceView : ContentPage
    {
        public RoadSideAssistanceView()
        {
            InitializeComponent();
            // Hides the bar only while this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
