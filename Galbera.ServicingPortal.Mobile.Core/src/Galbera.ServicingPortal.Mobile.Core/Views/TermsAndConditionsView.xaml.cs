/*
 * Loads the page's XAML layout and hides the navigation bar.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views;

public partial class TermsAndConditionsView : ContentPage
{
	public TermsAndConditionsView()
	{
		InitializeComponent();
        // Only a hosting NavigationPage reads this setting; elsewhere it has no effect.
        NavigationPage.SetHasNavigationBar(this, false);
    }
}
