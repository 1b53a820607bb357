/*
 * Backs the what-to-expect screen. Its only action opens the phone dialer with
 * AppResources.Phone_Number_Value, the same resource the roadside assistance screen dials. The tap
 * is logged to analytics as a claim-start button before dialing.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    using System;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
    using Xamarin.Essentials.Interfaces;

    public class WhatToExpectViewModel : BaseViewModel
    {
        private readonly IPhoneDialer _phoneDialer;
        public CustomCommand OpenDialPadCommand { get; private set; }

        public WhatToExpectViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPhoneDialer phoneDialer)
          : base(navigationService, dialogService, logger)
        {
            _phoneDialer = phoneDialer;
            // The command wraps OpenDialPad, so each tap logs and then dials.
            OpenDialPadCommand = new CustomCommand(() => OpenDialPad());
			Title = "What To Expect";
        }

        private void OpenDialPad()
        {
            // Tracked before dialing, so a failed dial still counts as a tap.
            Analytics.TrackButtonTap("Start Your Claim Button", "", null, false);
            // Dialer exceptions are reported to analytics instead of escaping the command.
            try
            {
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }
    }
}
