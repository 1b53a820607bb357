/*
 * Code-behind for a XAML-compiled Xamarin.Forms page; its constructor builds the layout and hides
 * the navigation bar.
 */
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewCheckingAccountView : ContentPage
    {
        public AddNewCheckingAccountView()
        {
            // Builds the controls declared in the paired XAML, so it must run before code uses
            // them.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
