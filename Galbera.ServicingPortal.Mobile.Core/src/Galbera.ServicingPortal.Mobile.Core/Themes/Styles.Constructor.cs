/*
 * Constructs the Styles resource dictionary, whose contents InitializeComponent loads from
 * Themes/Styles.xaml.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Themes
{
    [XamlFilePath("Themes/Styles.xaml")]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            InitializeComponent();
        }
    }
}
