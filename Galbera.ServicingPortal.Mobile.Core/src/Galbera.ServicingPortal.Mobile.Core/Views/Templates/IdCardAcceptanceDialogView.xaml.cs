/*
 * Xamarin.Forms content view whose elements are built from its XAML markup.
 */
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates;

public partial class IdCardAcceptanceDialogView : ContentView
{
	public IdCardAcceptanceDialogView()
	{
		// Named XAML elements stay unset until this call builds them.
		InitializeComponent();
	}
}
