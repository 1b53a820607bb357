/*
 * A content page whose constructor loads its compiled XAML layout and then hides the navigation
 * bar.
 */
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatToExpectView : ContentPage
    {
        public WhatToExpectView()
        {
            InitializeComponent();
            // This only has an effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }

    }
}
