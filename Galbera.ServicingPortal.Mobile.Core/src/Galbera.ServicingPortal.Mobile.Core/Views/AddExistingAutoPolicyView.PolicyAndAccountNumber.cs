/*
 * Handles the search button on the page for adding an existing auto policy by policy and account
 * number. The handler does nothing unless the view model is an AddExistingAutoPolicyViewModel that
 * is not busy. Otherwise it locks both entries and validates them. It then either alerts the field
 * errors, or hides the result panels, raises IsBusy, shows the success panel with AddressId
 * cleared, and unlocks.
 */
using Acr.UserDialogs;
using System;
using Xamarin.Forms;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Galbera.ServicingPortal.Mobile.Core.Models;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddExistingAutoPolicyView : ContentPage
    {
        public AddExistingAutoPolicyView()
        {
            InitializeComponent();
        }

        private async Task OnSearchButtonClicked(object sender, EventArgs e)
        {
            (bool isBusy, bool hasViewModel) = (ViewModel is AddExistingAutoPolicyViewModel viewModel) ? (viewModel.IsBusy, true) : default;

            if (!hasViewModel)
            {
                return;
            }

            switch (isBusy)
            {
                case false:
                    {
                        // Both entries stay disabled until one of the two exit paths re-enables
                        // them.
                        PolicyNumberEntry.IsEnabled = AccountNumberEntry.IsEnabled = false;

                        if (!((AddExistingAutoPolicyViewModel) ViewModel).IsValid())
                        {
                            var errors = ((AddExistingAutoPolicyViewModel) ViewModel).PropertiesErrors;

                            // The alert text joins the PolicyNumber and AccountNumber error
                            // messages with a single space.
                            await UserDialogs.Instance.AlertAsync(
                                $"{errors[nameof(AddExistingAutoPolicyViewModel.PolicyNumber)]} {errors[nameof(AddExistingAutoPolicyViewModel.AccountNumber)]}",
                                "Error",
                                "Continue");

                            // Re-enabled here because this path returns before the final unlock.
                            PolicyNumberEntry.IsEnabled = AccountNumberEntry.IsEnabled = true;

                            return;
                        }

                        HappyPath.IsVisible = HappyPathFrame.IsVisible = InvalidCombo.IsVisible =
                            InvalidComboFrame.IsVisible = HappyPathAdderess.IsVisible = false;

                        // Awaiting the delay hands control back to the UI loop with the panels
                        // already hidden, before IsBusy is raised.
                        await Task.Delay(50);

                        ((AddExistingAutoPolicyViewModel) ViewModel).IsBusy = true;

                        break;
                    }
                // While IsBusy is true, taps are ignored and the entries are left as they are.
                default:
                    return;
            }

            InvalidCombo.IsVisible = InvalidComboFrame.IsVisible = false;
            HappyPath.IsVisible = HappyPathFrame.IsVisible = true;
            HappyPathAdderess.IsVisible = false;
            ((AddExistingAutoPolicyViewModel) ViewModel).AddressId = null;

            ((AddExistingAutoPolicyViewModel) ViewModel).IsBusy = false;
            PolicyNumberEntry.IsEnabled = AccountNumberEntry.IsEnabled = true;
        }
    }
}
