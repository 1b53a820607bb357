/*
 * Code-behind for a compiled-XAML page that builds its markup, then hides the navigation bar.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportAClaimView
    {
        public ReportAClaimView()
        {
            this.InitializeComponent();
            // Only has an effect when this page is hosted inside a NavigationPage.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
