using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Constants;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.CustomerCommunication;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    /// <summary>
    /// This class provides the logic for MyProfileView
    /// </summary>
    public class MyProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// IB2CAuthenticationService object is used for the authorizing the user
        /// Provides the implmentation from IB2CAuthenticationService interface
        /// </summary>
        readonly IB2CAuthenticationService _b2CAuthenticationService;

        /// <summary>
        /// This object provides the implementation from ISessionStore interface
        /// This object provides the information regarding login and user profile. Creation date, group calling etc
        /// </summary>
        readonly ISessionStore _sessionStore;

        /// <summary>
        /// Custom object used to handle the custom task cancellation. 
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// This boolean properties tells the Email and Password are use to login instead of Facebook or Google
        /// </summary>
        public bool IsEmailSignin
        {
            get
            {
                // Evaluated on every read, so it follows the current sign-in rather than the state
                // at construction.
                return !_b2CAuthenticationService.IsSocialSignin();
            }
        }

        /// <summary>
        /// this property contains the value for labelFullName control
        /// </summary>
        public string FullName
        {
            get
            {
                // Null when no profile is loaded yet.
                return _sessionStore.UserProfile?.PolicyOwnerName;
            }
        }

        /// <summary>
        /// this property contains the value for displaying PaymentMethodsOption
        /// </summary>
        public bool DisplayPaymentMethodsOption
        {
            get
            {
                // Unlike FullName, there is no null guard here, so reading this needs UserProfile
                // and PolicySourceSystem to be set. The comparison is ordinal and case-sensitive,
                // so only the exact "PolicyOne" hides the option.
                return !_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyOne");
            }
        }

        #region Commands

        /// <summary>
        /// ICommand object used to ChangeAccountPassword item
        /// CommandName : ChangeAccountPasswordCommand
        /// </summary>
        public CustomCommand ChangeAccountPasswordCommand { get; private set; }

        /// <summary>
        /// ICommand object used to ChangeEmail item
        /// CommandName : ChangeEmailCommand
        /// </summary>
        public CustomCommand ChangeEmailCommand { get; private set; }

        /// <summary>
        /// ICommand object used to ViewMyPolicies item
        /// CommandName : ViewMyPoliciesCommand
        /// </summary>
        public CustomCommand ViewMyPoliciesCommand { get; private set; }

        /// <summary>
        /// ICommand object used to EditPaymentInfo item
        /// CommandName : EditPaymentInfoCommand
        /// </summary>
        public CustomCommand EditPaymentInfoCommand { get; private set; }

        private readonly ICustomerCommService _customerCommService;

        #endregion

        /// <summary>
        /// Constructor which initialize the core dependencies
        /// </summary>
        public MyProfileViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IB2CAuthenticationService b2CAuthenticationService, ISessionStore sessionStore, ICustomerCommService customerCommService) : base(navigationService, dialogService, logger)
        {
            _b2CAuthenticationService = b2CAuthenticationService;
            _sessionStore = sessionStore;
            _customerCommService = customerCommService;

            ChangeAccountPasswordCommand = new CustomCommand(async () => { await ChangeAccountPassword(); });
            ChangeEmailCommand = new CustomCommand(async () => { await ChangeEmail(); });
            ViewMyPoliciesCommand = new CustomCommand(async () => { await ViewMyPolicies(); });
            EditPaymentInfoCommand = new CustomCommand(async () => { await EditPaymentInfo(); });

            Title = "My Profile";
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // OnDisappearing sets the source to null, so a fresh one is created each time the page
            // reappears, before any command reads its token.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // This only drops the reference and does not cancel the source, so confirmation sends
            // already started keep their token. OnAppearing builds a new source the next time the
            // page shows.
            _cancellationTokenSource = null;
        }

        protected override async Task OnBackPressed()
        {
            // The leading slash makes this an absolute Prism navigation, which replaces the whole
            // stack instead of popping back one page.
            await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");
        }

        /// <summary>
        /// This method is used to change account password of user
        /// </summary>
        async Task ChangeAccountPassword()
        {
            Analytics.TrackButtonTap("Change Account Password Button");
            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }
                // The confirmation email below is sent only if this edit flow completes without
                // throwing.
                await _b2CAuthenticationService.EditProfilePasswordAsync();

                // Both values must be non-null to send; otherwise only a log line is written.
                // UserProfile itself is not null-checked here.
                if (_b2CAuthenticationService.GetEmailFromAccessToken() != null && _sessionStore.UserProfile.PolicyNumber != null)
                {
                    // The send is not awaited, so the command finishes without waiting for the
                    // email request.
                    _customerCommService.SendEmailConfirmation(
                        CcPublishType.ChangePassword,
                        _sessionStore.UserProfile.PolicyNumber,
                        true,
                        _cancellationTokenSource.Token).SafeFireAndForget();
                }
                else
                {
                    Logger.Log("Parameter null for Send Email comfirmation");

                }

            }
            catch (MsalException msalexception)
            {
                // MSAL failures are only reported and no alert is shown. Every other exception
                // also shows its message to the user.
                Analytics.ReportException(msalexception, true);
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
        }

        /// <summary>
        /// This method is used to change email of user
        /// </summary>
        async Task ChangeEmail()
        {
            Analytics.TrackButtonTap("Change Email Button");
            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }
                await _b2CAuthenticationService.EditProfileUserNameAsync();

                // Same rule as the password change: send only when both the token email and the
                // policy number are present.
                if (_b2CAuthenticationService.GetEmailFromAccessToken() != null && _sessionStore.UserProfile.PolicyNumber != null)
                {
                    _customerCommService.SendEmailConfirmation(
                        CcPublishType.ChangeEmail,
                        _sessionStore.UserProfile.PolicyNumber,
                        true,
                        _cancellationTokenSource.Token).SafeFireAndForget();
                }
                else
                {
                    Logger.Log("Parameter null for Send Email comfirmation");

                }
            }
            catch (MsalException msalexception)
            {
                Analytics.ReportException(msalexception, true);
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
        }

        private async Task ViewMyPolicies()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            // Tracked only after the connectivity check, so offline taps are not counted here,
            // unlike the two profile edit commands.
            Analytics.TrackButtonTap("View My Policies Button");
            //we are passing parameter for Toolbar title Name
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("NavigationScreenName", "View My Policies");
            await NavigationService.NavigateAsync("PolicyHomeView", navigationParameters);
        }

        private async Task EditPaymentInfo()
        {
            try
            {
                // Billing detail is checked before connectivity, so a missing detail shows this
                // error even when offline. The throw is caught by the CustomSAException handler
                // below.
                if (_sessionStore.UserProfile?.BillingDetail == null)
                {
                    throw new CustomSAException("There is some error fetching billing detail, Please try again.");
                }

                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }
                NavigationParameters navigationParameters = new NavigationParameters();
                // Uses the same parameter key as ViewMyPolicies, with this page's name as the
                // value.
                navigationParameters.Add("NavigationScreenName", "My Profile");
                Analytics.TrackButtonTap("Edit Payment Info Button");
                await NavigationService.NavigateAsync("PaymentMethodsView", navigationParameters);
            }
            catch (CustomSAException customSAException)
            {
                
                ShowErrorAlert(customSAException.Message);
                Analytics.ReportException(customSAException, false);
            }
            catch (Exception ex)
            {
                // Any other failure is reported but no alert is shown, so the tap appears to do
                // nothing.
                Analytics.ReportException(ex, false);
            }
        }
    }
}
