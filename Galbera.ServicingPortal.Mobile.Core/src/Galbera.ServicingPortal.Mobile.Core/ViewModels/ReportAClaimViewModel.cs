/*
 * Backs the claims screen with three commands. Each one logs an analytics tap and then pushes a
 * page: contact claims, what to expect, or roadside assistance. Showing the screen also logs a
 * home-tab tap. Only the roadside route passes a navigation parameter.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;


namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class ReportAClaimViewModel : BaseViewModel
    {
        public CustomCommand GoToContactClaimsCommand { get; private set; }
        public CustomCommand GoToWhatToExpectCommand { get; private set; }
        public CustomCommand GoToRoadAssistanceCommand { get; private set; }

        public ReportAClaimViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger) : base(navigationService, dialogService, logger)
        {
            GoToContactClaimsCommand = new CustomCommand(async () => await GoToContactClaims());
            GoToWhatToExpectCommand = new CustomCommand(async () => await GoToWhatToExpect());
            GoToRoadAssistanceCommand = new CustomCommand(async () => await GoToRoadAssistance());
            Title = "Report A Claim";
        }
        
        public override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackButtonTap("Home_Claims", "Home", null, true);
        }

        private async Task GoToContactClaims()
        {
            Analytics.TrackButtonTap("Contact Claims Department", "", null, false);
            await NavigationService.NavigateAsync("ContactClaimsView");
        }

        private async Task GoToWhatToExpect()
        {
            Analytics.TrackButtonTap("call_claims", "Claims", null, true);
            await NavigationService.NavigateAsync("WhatToExpectView");
        }

        private async Task GoToRoadAssistance()
        {
            Analytics.TrackButtonTap("claims_roadside", "Claims", null, true);
            // NavigationScreenName is set to true. PolicyHomeViewModel, for its part, shows its
            // back button whenever this key is present, whatever its value.
            NavigationParameters param = new NavigationParameters
            {
                {"NavigationScreenName", true}
            };
            await NavigationService.NavigateAsync("RoadSideAssistanceView", param);

        }
    }
}
