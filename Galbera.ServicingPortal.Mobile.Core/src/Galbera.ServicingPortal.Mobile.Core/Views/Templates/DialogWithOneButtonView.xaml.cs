/*
 * Code-behind for a XAML view whose markup is compiled at build time and loaded on construction.
 */
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogWithOneButtonView
    {
        public DialogWithOneButtonView()
        {
            // Builds the XAML-defined children; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
