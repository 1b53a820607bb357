/*
 * A blocking screen that offers two choices: call the phone number stored in resources, or
 * continue without an attached policy. Calling records a button tap and then hands the number to
 * the platform dialer. Any exception from the dialer is reported to analytics and not raised to
 * the view. Continuing sets the session store's NoAttachedPolicy flag and then resets navigation
 * to the add-existing-auto-policy page.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class CaUserCancelledPolicyBlockViewModel : BaseViewModel
    {
        private readonly ISessionStore _sessionStore;
        private readonly IPhoneDialer _phoneDialer;

        public CustomCommand CallCommand { get; private set; }
        public CustomCommand ContinueCommand { get; private set; }

        public CaUserCancelledPolicyBlockViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            ISessionStore sessionStore,
            IPhoneDialer phoneDialer)
            : base(navigationService, dialogService, logger)
        {
            _sessionStore = sessionStore;
            _phoneDialer = phoneDialer;
            Title = "Dialog";

            CallCommand = new CustomCommand(() =>
            {
                Call();
            });

            ContinueCommand = new CustomCommand(async () =>
            {
                await Continue();
            });
        }

        private void Call()
        {
            Analytics.TrackButtonTap("Call Insurer Button", "");

            try
            {
                // Open throws ArgumentNullException for a null or blank number and
                // FeatureNotSupportedException on devices without a dialer. Both are reported, and
                // the last catch reports anything else.
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (ArgumentNullException ex) { Analytics.ReportException(ex); }
            catch (FeatureNotSupportedException ex) { Analytics.ReportException(ex); }
            catch (Exception ex) { Analytics.ReportException(ex); }
        }

        private async Task Continue()
        {
            // The flag is set before navigating so that it is already in the session store when
            // the next page loads.
            _sessionStore.NoAttachedPolicy = true;
            // The leading slash makes this an absolute navigation, which replaces the stack, so
            // back does not return to this block screen.
            await NavigationService.NavigateAsync("/NavigationPage/AddExistingAutoPolicyView");
        }
    }
}
