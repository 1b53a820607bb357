/*
 * Loads this page's XAML layout, then hides the bar a hosting NavigationPage would show.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class ContactClaimsView
    {
        public ContactClaimsView()
        {
            InitializeComponent();
            // Only matters when the page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
