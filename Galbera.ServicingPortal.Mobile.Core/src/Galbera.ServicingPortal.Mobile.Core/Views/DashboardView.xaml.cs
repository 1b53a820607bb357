/*
 * Code-behind for a Xamarin.Forms page that builds its layout from XAML and hides the navigation
 * bar when shown inside a NavigationPage.
 */
using System.Runtime.CompilerServices;
using Plugin.Fingerprint;
using Galbera.ServicingPortal.Mobile.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
	public partial class DashboardView : ContentPage
	{
		#region Constructors

		public DashboardView()
        {
			InitializeComponent();

            // Set on the page itself, not on the NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
		}

        #endregion
    }
}
