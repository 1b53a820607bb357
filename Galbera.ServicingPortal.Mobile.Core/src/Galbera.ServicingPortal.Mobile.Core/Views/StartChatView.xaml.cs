/*
 * Page code-behind that loads its compiled XAML layout and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartChatView : ContentPage
    {
        public StartChatView()
        {
            InitializeComponent();
            // Has an effect only when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
