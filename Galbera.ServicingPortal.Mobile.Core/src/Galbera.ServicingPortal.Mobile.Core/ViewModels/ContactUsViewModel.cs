/*
 * A contact menu with two commands. Each command records an analytics tap and then pushes either
 * the customer service page or the contact claims page onto the current navigation stack. The
 * hardware back button is overridden so that it resets navigation to the tabbed main view instead
 * of popping a page.
 */
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class ContactUsViewModel : BaseViewModel
    {
        public CustomCommand GoToCustomerServiceCommand { get; private set; }
        public CustomCommand GoToContactClaimsCommand { get; private set; }
        public string ContactServiceDescriptionText { get; private set; }
        public string ContactClaimsDescriptionText { get; private set; }
        public ContactUsViewModel(INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger)
            : base(navigationService, dialogService, logger)
        {
            GoToCustomerServiceCommand = new CustomCommand(async () =>
            {
                await GoToCustomerService();
            });

            GoToContactClaimsCommand = new CustomCommand(async () =>
            {
                await GoToContactClaims();
            });

            Title = "Contact Us";
            // These texts are set only in the constructor, so their private setters raise no
            // change notification.
            ContactServiceDescriptionText = "Questions about your policy or recent installment bill, we’re here 24/7!";
            ContactClaimsDescriptionText = "Need to file a claim, or have questions regarding an existing claim?";
        }

        /// <summary>
        /// The absolute URI replaces the whole stack, so going back from here lands on TabView
        /// inside MenuView rather than on the previous page.
        /// </summary>
        protected override async Task OnBackPressed()
        {
            //change navigation to tabview
            await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");
        }

        private async Task GoToCustomerService()
        {
            Analytics.TrackButtonTap("call_cust_service", "contact", null, true);

            // A relative name pushes onto the current stack, so going back from
            // CustomerServiceView returns to this page.
            await NavigationService.NavigateAsync("CustomerServiceView");
        }

        private async Task GoToContactClaims()
        {
            Analytics.TrackButtonTap("call_claims_contact", "contact", null, true);

            // This is pushed the same way, so going back from ContactClaimsView also returns here.
            await NavigationService.NavigateAsync("ContactClaimsView");
        }
    }
}
