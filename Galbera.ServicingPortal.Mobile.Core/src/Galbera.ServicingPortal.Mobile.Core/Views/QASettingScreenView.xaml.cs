/*
 * Builds this page's XAML-defined layout, then hides the navigation bar when hosted in a
 * NavigationPage.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
	public partial class QASettingScreenView : ContentPage
	{
		public QASettingScreenView()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
