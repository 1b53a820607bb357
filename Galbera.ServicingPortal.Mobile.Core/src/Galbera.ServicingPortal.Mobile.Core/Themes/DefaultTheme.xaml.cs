/*
 * Code-behind for a XAML-compiled theme; the constructor loads its XAML-defined content through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultTheme
    {
        public DefaultTheme ()
        {
            InitializeComponent ();
        }
    }
}
