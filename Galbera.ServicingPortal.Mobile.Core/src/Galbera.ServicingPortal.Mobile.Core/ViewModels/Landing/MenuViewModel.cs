/*
 * Backs the side menu. It loads the policy owner's name, the California-resident flag and the app
 * version from billing details, and offers navigation to profile and contact views, sign-out, and
 * links opened in a browser. Loading starts once from the constructor and again whenever a plain
 * PubSubEvent is published, which ToggleMenu handles. _cancellationTokenSource is shared by these
 * paths: it is created when null in the constructor, OnAppearing and ToggleMenu, and set to null
 * in OnDisappearing. LoadData needs a source to exist at the moment it starts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmHelpers;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class MenuViewModel : BaseLazyUpdateViewModel<Models.UserProfileModel>
    {
        private readonly IB2CAuthenticationService _b2CAuthenticationService;
        private readonly IBillingPaymentService _userProfileService;
        private readonly IAppInfo _appInfo;
        private readonly IBrowser _browser;

        /// <summary>
        /// Supplies the token for the billing request in LoadData; it is replaced with a new source
        /// whenever it is found null.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private string _userFullName;
        private string _versionNumber;
        private bool _isCAUser;
        private Thickness _privacyPolicyMargin;

        public virtual CustomCommand MyProfileCommand { get; protected set; }
        public virtual CustomCommand ContactUsCommand { get; protected set; }
        public virtual CustomCommand SignOutCommand { get; protected set; }
        public virtual CustomCommand CAResidentNoticeCommand { get; protected set; }
        public virtual CustomCommand CAResidentRFICommand { get; protected set; }
        public virtual CustomCommand PrivacyPolicyCommand { get; protected set; }
        public virtual CustomCommand TermsOfUseCommand { get; protected set; }

        public string UserFullName { get => _userFullName; set => SetProperty(ref _userFullName, value); }
        public string VersionNumber { get => _versionNumber; set => SetProperty(ref _versionNumber, value); }
        public bool IsCAUser { get => _isCAUser; set => SetProperty(ref _isCAUser, value); }
        public Thickness PrivacyPolicyMargin { get => _privacyPolicyMargin; set => SetProperty(ref _privacyPolicyMargin, value); }

        public MenuViewModel(INavigationService navigationService,
                             IDialogService dialogService,
                             ILogger logger,
                             IB2CAuthenticationService b2CAuthenticationService,
                             IBillingPaymentService userProfileService,
                             IAppInfo appInfo,
                             IBrowser browser) : base(navigationService, dialogService, logger)
        {
            _b2CAuthenticationService = b2CAuthenticationService;
            _userProfileService = userProfileService;
            _appInfo = appInfo;
            _browser = browser;

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // Started without awaiting, before the commands below are assigned; LoadData catches
            // its own exceptions, so the discarded task does not fault unobserved.
            _ = LoadData();

            MyProfileCommand = new CustomCommand(async () => await GoToMyProfile());
            ContactUsCommand = new CustomCommand(async () => await GoToContactUs());
            SignOutCommand = new CustomCommand(async () => await SignOutAsync());
            CAResidentNoticeCommand = new CustomCommand(async () => await GoToCAResidentNoticeView());
            CAResidentRFICommand = new CustomCommand(async () => await GoToCAResidentRFIView());
            PrivacyPolicyCommand = new CustomCommand(async () => await GoToPrivacyPolicyView());
            TermsOfUseCommand = new CustomCommand(async () => await GoToTermsOfUseView());

            Title = "Menu Screen";
            // Any publisher of the non-generic PubSubEvent triggers a reload through ToggleMenu.
            EventAggregator.GetEvent<PubSubEvent>().Subscribe(ToggleMenu);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        private void ToggleMenu()
        {
            // Recreates the source if OnDisappearing cleared it, so the reload below has a token
            // to read.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            LoadData().SafeFireAndForget(null, false);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // A LoadData that starts after this, before a new source exists, fails on reading the
            // token and only reports the exception.
            _cancellationTokenSource = null;
        }

        private async Task LoadData()
        {
            try
            {
                // The token is read when the call starts; if the source is null, control goes to
                // the catch and every property keeps its previous value.
                var billingHomeModel = await _userProfileService.GetPolicyBillingDetailsAsync(_cancellationTokenSource.Token);

                // A missing owner name is shown as an empty string rather than null.
                UserFullName = billingHomeModel.PolicyOwnerName ?? string.Empty;
                IsCAUser = billingHomeModel.IsCaUser;
                // Thickness takes left, top, right, bottom, so a California user gets (1, -10, 0,
                // 0) and anyone else (1, 20, 0, 0). This line must follow the IsCAUser assignment
                // because it reads that property.
                PrivacyPolicyMargin = new Thickness(1, IsCAUser ? -10 : 20, 0, 0);
                // Example: VersionString "2.1.0" with BuildString "45" gives "VERSION: 2.1.0(45)".
                // It is set only after a successful billing call, so a failed load also leaves the
                // version blank.
                VersionNumber = string.Format("VERSION: {0}({1})", _appInfo.VersionString, _appInfo.BuildString);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing token source, is reported and leaves the
                // displayed values unchanged.
                Analytics.ReportException(ex, true);
            }
        }

        private async Task GoToMyProfile()
        {
            Analytics.TrackButtonTap("My Profile Button");
            // An absolute route under MenuView, so the profile view replaces the detail stack
            // instead of being pushed onto it.
            await NavigationService.NavigateAsync("/MenuView/NavigationPage/MyProfileView");
        }

        private async Task GoToContactUs()
        {
            Analytics.TrackButtonTap("Contact Us Button");
            await NavigationService.NavigateAsync("/MenuView/NavigationPage/ContactUsView");
        }

        private async Task SignOutAsync()
        {
            Analytics.TrackButtonTap("Sign Out Button");
            // Sign-out is awaited before anything else. KeepTrack is then cleared, the stack is
            // reset to the landing page, and only after that is UserSignoutEvent published, so
            // subscribers react once the signed-out screen is in place.
            await _b2CAuthenticationService.SignOutAsync();
            (Application.Current as App).KeepTrack = false;
            await NavigationService.NavigateAsync("/NavigationPage/LandingView");
            EventAggregator.GetEvent<UserSignoutEvent>().Publish();
        }

        private async Task GoToCAResidentNoticeView()
        {
            // Unlike the other taps, this one passes an event name, a location label, no extra
            // data and a true flag.
            Analytics.TrackButtonTap("california_resident", "Hamberger Menu", null, true);

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                // The link comes from configuration; a value the Uri constructor rejects throws
                // and is reported by the catch.
                Uri url = new Uri(AppConfigurations.Instance().GetValue("californiaResidentNoticeLink"));
                await _browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.External);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }

        private async Task GoToCAResidentRFIView()
        {
            Analytics.TrackButtonTap("California Resident Request For Information Button");

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                Uri url = new Uri(AppConfigurations.Instance().GetValue("californiaResidentRFILink"));
                await _browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.External);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }

        private async Task GoToPrivacyPolicyView()
        {
            Analytics.TrackButtonTap("Privacy Policy Button");

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                Uri url = new Uri(AppConfigurations.Instance().GetValue("privacyPolicyLink"));
                // SystemPreferred lets the platform choose its preferred browser presentation,
                // while the two California links above force the external browser.
                await _browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }

        private async Task GoToTermsOfUseView()
        {
            Analytics.TrackButtonTap("Terms Of Use Button");

            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                Uri url = new Uri(AppConfigurations.Instance().GetValue("termsOfUseLink"));
                // Same pattern as the privacy policy link, with the "termsOfUseLink" configuration
                // entry.
                await _browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e, true);
            }
        }
    }
}
