/*
 * A claims contact screen with a dial command and an email command. Dialing records a button tap
 * and opens the dialer with the phone number resource. Emailing records a tap and opens a mail
 * composer addressed to the claims address, with the session's policy number in the subject.
 * Exceptions from the dialer or the composer are reported to analytics and not rethrown, so the
 * commands do not fail in the view.
 */
using System;
using System.Collections.Generic;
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
    public class ContactClaimsViewModel : BaseViewModel
    {
        private readonly IPhoneDialer _phoneDialer;
        private readonly IEmail _email;
        private readonly ISessionStore _sessionStore;
        public CustomCommand OpenDialPadCommand { get; private set; }
        public CustomCommand OpenEmailAppCommand { get; private set; }

        public ContactClaimsViewModel(INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IPhoneDialer phoneDialer,
            IEmail email,
            ISessionStore sessionStore)
            : base(navigationService, dialogService, logger)
        {
            _phoneDialer = phoneDialer;
            _email = email;
            _sessionStore = sessionStore;

            OpenDialPadCommand = new CustomCommand(() =>
            {
                OpenDialPad();
            });

            OpenEmailAppCommand = new CustomCommand(async () =>
            {
                await OpenEmailApp();
            });

            Title = "Contact Claims";
        }

        private void OpenDialPad()
        {
            Analytics.TrackButtonTap("Call Claims Center Button", "");
            try
            {
                // Failures such as a device without a dialer are reported, not shown to the user.
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex);
            }
        }

        private async Task OpenEmailApp()
        {
            Analytics.TrackButtonTap("Claims Mail To Button", "");

            // This is null when there is no user profile. string.Format then renders it as empty,
            // so the subject ends with "policy number " and nothing after it.
            var policyNumber = _sessionStore.UserProfile?.PolicyNumber;
            var email = new List<string>();
            // The message has a single recipient, the claims address resource.
            email.Add(AppResources.Claims_Email_Address_Value);
            try
            {
                var message = new EmailMessage
                {
                    Subject = string.Format("Claims assistance for policy number {0}", policyNumber),
                    To = email
                };
                // ComposeAsync throws FeatureNotSupportedException where no mail composer is
                // available. Both catches report the error the same way.
                await _email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                Analytics.ReportException(ex);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex);
            }
        }
    }
}
