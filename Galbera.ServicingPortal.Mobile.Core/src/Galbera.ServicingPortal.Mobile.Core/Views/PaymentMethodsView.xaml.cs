/*
 * A page whose layout comes from its compiled XAML; the constructor loads that markup, then hides
 * the navigation bar.
 */
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Prism.Navigation.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentMethodsView : ContentPage
    {
        public PaymentMethodsView()
        {
            InitializeComponent ();
            // This is set per page, so other pages in the same NavigationPage keep their bar.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
