/*
 * Drives the landing screen's sign-in and shortcut commands. Social sign-in (Apple, Google,
 * Facebook) goes through the B2C authentication service, alongside email sign-in, biometric
 * sign-in, the ID card view, an external quote page and a QA settings page. The constructor
 * records whether any ID card exists locally, clears a prior account on the very first launch, and
 * shows the biometric button only when a session is logged in and the device reports biometrics.
 * The three social flows share one shape: stop when offline, raise the app-wide AdB2CFlowStarted
 * flag, run the provider sign-in with a callback that may navigate, and lower the flag in finally
 * whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class LandingViewModel : BaseViewModel
    {
        private readonly IB2CAuthenticationService _b2CAuthenticationService;
        private readonly ISessionStore _sessionStore;
        private readonly IBrowser _browser;

        private bool _isBiometricAvailable;
        private string _biometricButtonText;
        private bool _isIdCardExistsLocally;

        public CustomCommand SignUpWithAppleCommand { get; private set; }
        public CustomCommand SignUpWithGoogleCommand { get; private set; }
        public CustomCommand SignUpWithFacebookCommand { get; private set; }
        public CustomCommand ContinueWithEmailCommand { get; private set; }
        public CustomCommand SignInFaceIDCommand { get; private set; }
        public CustomCommand ViewMyInsuranceCardCommand { get; private set; }
        public CustomCommand GetQuoteCommand { get; private set; }
        public CustomCommand QASettingCommand { get; private set; }

        public bool IsBiometricAvailable { get => _isBiometricAvailable; set => SetProperty(ref _isBiometricAvailable, value); }
        /// <summary>
        /// The setter also raises a change for BiometricButtonAutomationText, because that property
        /// is computed from this one and has no field of its own; without the extra notification,
        /// bound automation text would keep the old value.
        /// </summary>
        public string BiometricButtonText { get => _biometricButtonText; set { SetProperty(ref _biometricButtonText, value); RaisePropertyChanged(nameof(BiometricButtonAutomationText)); } }
        /// <summary>
        /// If BiometricButtonText is "Sign in with X", this yields "Sign in with X Link".
        /// </summary>
        public string BiometricButtonAutomationText => $"{BiometricButtonText} Link";
        public bool IsIdCardExistsLocally { get => _isIdCardExistsLocally; set => SetProperty(ref _isIdCardExistsLocally, value); }
        /// <summary>
        /// A constant false, so anything bound to it always sees the QA entry as off.
        /// </summary>
        public bool IsQASettingEnabled => false;

        public LandingViewModel(INavigationService navigationService,
                                IDialogService dialogService,
                                ILogger logger,
                                IB2CAuthenticationService b2CAuthenticationService,
                                ISessionStore sessionStore,
                                IPolicyService policyService,
                                IBrowser browser) : base(navigationService, dialogService, logger)
        {
            _b2CAuthenticationService = b2CAuthenticationService;
            _sessionStore = sessionStore;
            _browser = browser;

            SignUpWithAppleCommand = new CustomCommand(async () => await SignUpWithAppleAsync());
            SignUpWithGoogleCommand = new CustomCommand(async () => await SignUpWithGoogleAsync());
            SignUpWithFacebookCommand = new CustomCommand(async () => await SignUpWithFacebookAsync());
            ContinueWithEmailCommand = new CustomCommand(async () => await ContinueWithEmailAsync());
            SignInFaceIDCommand = new CustomCommand(async () => await SignInWithFaceIDAsync());
            ViewMyInsuranceCardCommand = new CustomCommand(async () => await ViewMyInsuranceCardAsync());
            GetQuoteCommand = new CustomCommand(async () => await GetAQuoteAsync());
            QASettingCommand = new CustomCommand(async () => await QASetting());

            // Read once at construction; nothing in this class refreshes it later.
            IsIdCardExistsLocally = policyService.IdAnyCardExistLocally();

            Title = "Landing Screen";

            // Resolved straight from the Prism container of the running application, which
            // requires Application.Current to be a PrismApplication or the cast throws.
            var biometricService = ((PrismApplication)Application.Current).Container.Resolve<IBiometricService>();

            // If first time launching app, clear b2c access tokens from previous install as the keychain on iOS is
            // preserved between installs
            if (((PrismApplication)Application.Current).Container.Resolve<IVersionTracking>().IsFirstLaunchEver)
            {
                _b2CAuthenticationService.CleanUpPreviousAccount();
            }

            // Both conditions must hold: with no stored session, the button stays hidden even on
            // hardware that supports biometrics.
            IsBiometricAvailable = _sessionStore.IsLoggedIn() && biometricService.IsBiometricAvailable();
            BiometricButtonText = $"Sign in with {biometricService.GetBiometricType()}";
        }

        private async Task SignUpWithAppleAsync()
        {
            try
            {
                // Returning here still runs the finally block, so the flow flag is set to false
                // even though it was never raised.
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                (Application.Current as App).AdB2CFlowStarted = true;
                // The callback navigates only a returning user with a logged-in session; the
                // leading slash makes the route absolute, so Prism replaces the navigation stack
                // with the tab view. New users are left on this screen.
                await _b2CAuthenticationService.SignInUpWithSocialAsync(B2CAuthenticationSocialProvider.Apple, async (newUser) =>
                {
                    if (_sessionStore.IsLoggedIn() && !newUser)
                    {
                        await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");
                    }
                });
            }
            catch (CustomB2CException ex)
            {
                // Reported with false, while the other catch branches pass true.
                Analytics.ReportException(ex, false);

                // Only this code leads anywhere; other B2C codes are reported and then dropped.
                // The session flag is set before navigating so it is already in place when the
                // next view loads.
                if (ex.Code == CustomB2CExceptionCode.NoPolicyNumberAttached)
                {
                    _sessionStore.NoAttachedPolicy = true;
                    await NavigationService.NavigateAsync("AddExistingAutoPolicyView");
                }
            }
            catch (MsalClientException ex)
            {
                // A user cancellation is matched by substring in the error code and gets no alert,
                // but it is still reported below.
                if (!ex.ErrorCode.Contains("authentication_canceled"))
                {
                    ShowErrorAlert(ex.Message);
                }

                Analytics.ReportException(ex, true);
            }
            catch (Exception ex)
            {
                // Any other failure is only reported; the user sees no alert.
                Analytics.ReportException(ex, true);
            }
            finally
            {
                (Application.Current as App).AdB2CFlowStarted = false;
            }
        }

        private async Task SignUpWithGoogleAsync()
        {
            // Same flow as the Apple method with the Google provider, plus a tap being tracked
            // first.
            Analytics.TrackButtonTap("Continue With Google Button");
            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                (Application.Current as App).AdB2CFlowStarted = true;
                await _b2CAuthenticationService.SignInUpWithSocialAsync(B2CAuthenticationSocialProvider.Google, async (newUser) =>
                {
                    if (_sessionStore.IsLoggedIn() && !newUser)
                    {
                        await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");
                    }
                });
            }
            catch (CustomB2CException ex)
            {
                Analytics.ReportException(ex, false);

                if (ex.Code == CustomB2CExceptionCode.NoPolicyNumberAttached)
                {
                    _sessionStore.NoAttachedPolicy = true;
                    await NavigationService.NavigateAsync("AddExistingAutoPolicyView");
                }
            }
            catch (MsalClientException ex)
            {
                if (!ex.ErrorCode.Contains("authentication_canceled"))
                {
                    ShowErrorAlert(ex.Message);
                }

                Analytics.ReportException(ex, true);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
            finally
            {
                (Application.Current as App).AdB2CFlowStarted = false;
            }
        }

        private async Task SignUpWithFacebookAsync()
        {
            // Same flow as the Google method with the Facebook provider.
            Analytics.TrackButtonTap("Continue With Facebook Button");
            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                (Application.Current as App).AdB2CFlowStarted = true;
                await _b2CAuthenticationService.SignInUpWithSocialAsync(B2CAuthenticationSocialProvider.Facebook, async (newUser) =>
                {
                    if (_sessionStore.IsLoggedIn() && !newUser)
                    {
                        await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");
                    }
                });
            }
            catch (CustomB2CException ex)
            {
                Analytics.ReportException(ex, false);

                if (ex.Code == CustomB2CExceptionCode.NoPolicyNumberAttached)
                {
                    _sessionStore.NoAttachedPolicy = true;
                    await NavigationService.NavigateAsync("AddExistingAutoPolicyView");
                }
            }
            catch (MsalClientException ex)
            {
                if (!ex.ErrorCode.Contains("authentication_canceled"))
                {
                    ShowErrorAlert(ex.Message);
                }

                Analytics.ReportException(ex, true);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
            finally
            {
                (Application.Current as App).AdB2CFlowStarted = false;
            }
        }

        private async Task ContinueWithEmailAsync()
        {
            Analytics.TrackButtonTap("Continue With Email Button");
            // IsBusy stays true while the navigation is awaited.
            IsBusy = true;

            await NavigationService.NavigateAsync("SignInView");

            IsBusy = false;
        }

        private async Task SignInWithFaceIDAsync()
        {
            Analytics.TrackButtonTap("Sign In With Biometric Button");

            // Title and reason text shown in the system prompt raised by the fingerprint plugin.
            var request = new AuthenticationRequestConfiguration(
                "Sign Into BridaTo",
                "This allows you to securely sign into the app.");

            FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync(request);

            // A failed or cancelled check does nothing. On success the tab view is shown first,
            // and the silent token refresh runs only after that navigation returns.
            if (result.Authenticated)
            {
                await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");

                await _b2CAuthenticationService.RefreshTokenSilentlyAsync();
            }
        }

        private async Task ViewMyInsuranceCardAsync()
        {
            Analytics.TrackButtonTap("View My Insurance Card Button");
            // A relative route, so the card view is pushed onto the current stack.
            await NavigationService.NavigateAsync("PolicyIdCardView");
        }

        private async Task QASetting()
        {
            await NavigationService.NavigateAsync("QASettingScreenView");
        }

        private async Task GetAQuoteAsync()
        {
            Analytics.TrackButtonTap("Get A Quote Button");

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                // The URL comes from the "getAQuoteUrl" configuration entry; a value the Uri
                // constructor rejects throws here and is reported by the catch below.
                Uri url = new Uri(AppConfigurations.Instance().GetValue("getAQuoteUrl"));
                // External mode hands the URL to the system browser outside the app.
                await _browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.External);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }
    }
}
