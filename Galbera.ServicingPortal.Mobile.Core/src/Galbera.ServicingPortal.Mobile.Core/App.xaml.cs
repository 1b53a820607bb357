/*
 * Sets up the Prism application: it registers navigable views, services, Xamarin.Essentials
 * wrappers and dialogs in the DryIoc container, then picks the first screen from the session
 * state. Prism runs RegisterTypes before OnInitialized, so the static containers set in
 * RegisterTypes are ready when the lifecycle handlers resolve services from them. OnInitialized
 * assigns the shared session store and navigates to either the landing page or the main menu and
 * tab layout. OnStart, OnSleep and OnResume use that store and the container to refresh tokens,
 * record background time, start new session ids and reroute after a timeout.
 */
using FormsPlugin.Ensighten;
using MvvmHelpers;
using Prism;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Services;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Core.Security;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Services;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using Galbera.ServicingPortal.Mobile.Core.Services.CustomerCommunication;
using Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Galbera.ServicingPortal.Mobile.Core.Services.Preferences;
using Galbera.ServicingPortal.Mobile.Core.Services.Themes;
using Galbera.ServicingPortal.Mobile.Core.Services.UserProfile;
using Galbera.ServicingPortal.Mobile.Core.Services.UserMigration;
using Galbera.ServicingPortal.Mobile.Core.Services.PaymentHistory;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Authentication;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails;
using Galbera.ServicingPortal.Mobile.Core.Views;
using System;
using System.Collections.Generic;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Assigned only in OnInitialized, so OnSleep and OnResume depend on initialization having
        /// run first. It is the same instance every resolve returns, because ISessionStore is
        /// registered as a singleton.
        /// </summary>
        private ISessionStore _sessionStore;
        /// <summary>
        /// Set at the start of RegisterTypes; the private Register helpers all write through this
        /// registry rather than taking a parameter.
        /// </summary>
        public static IContainerRegistry IoCContainer { get; set; }
        /// <summary>
        /// Set to Prism's Container in RegisterTypes, which is why lifecycle methods and other code
        /// can resolve services from this static.
        /// </summary>
        public static IContainerProvider AppContainer { get; private set; }
        /// <summary>
        /// Becomes true only when the analytics bootstrap in SetUpEnsightenAnalytics returns
        /// without throwing; a caught exception sets it back to false.
        /// </summary>
        public static bool IsEnsightenInitialized { get; set; } = false;
        /// <summary>
        /// Only this class can set it, and only OnResume does, when the chat session has timed out;
        /// nothing here clears it.
        /// </summary>
        public static bool ChatSessionDeactiveWhenAppResumes { get; private set; } = false;
        public static string ActivePolicyNumber { get; set; } = "";
        public static bool CanToggleActivePolicy { get; set; } = false;
        /// <summary>
        /// While true, OnResume returns at once, so no token refresh, new session id, timeout check
        /// or navigation happens on that resume.
        /// </summary>
        public bool AdB2CFlowStarted { get; set; }
        public bool KeepTrack { get; set; }
        /// <summary>
        /// The silent token refresh is started without awaiting, so analytics setup and app start
        /// are not held up by the network call.
        /// </summary>
        protected override void OnStart()
        {
            Utils.SafeFireAndForget(AppContainer.Resolve<IB2CAuthenticationService>().RefreshTokenSilentlyAsync());
            SetUpEnsightenAnalytics();
        }

        /// <summary>
        /// The background timestamp is stored on the singleton session store, so the value is still
        /// there when the app resumes.
        /// </summary>
        protected override void OnSleep()
        {
            var chatManager = AppContainer.Resolve<IChatManager>();
            _sessionStore.AppBackgroundTime = DateTime.Now;
        }

        /// <summary>
        /// Order matters here: the token refresh is started and a fresh session id assigned before
        /// the timeout check, and the chat check runs only for a logged-in user whose session has
        /// not timed out.
        /// </summary>
        protected override async void OnResume()
        {
            if (AdB2CFlowStarted)
            {
                return;
            }

            var authSerivce = AppContainer.Resolve<IB2CAuthenticationService>();
            var chatManager = AppContainer.Resolve<IChatManager>();

            Utils.SafeFireAndForget(authSerivce.RefreshTokenSilentlyAsync());
            _sessionStore.SessionId = Guid.NewGuid();
            
            var isSessionTimeout = _sessionStore.IsSessionTimedOut();
            
            if (isSessionTimeout)
            {
                // The leading slash makes this an absolute Prism navigation that resets the stack,
                // so the user cannot go back to pages from the expired session.
                await NavigationService.NavigateAsync("/NavigationPage/LandingView");
            }
            else if (_sessionStore.IsLoggedIn())
            {
                // If neither the session has timed out nor the user is logged in, OnResume does
                // nothing more.
                var chatSessionTimedOut = _sessionStore.IsChatSessionTimedOut();
                if (chatSessionTimedOut)
                {
                    // Set before the awaited EndSessionAsync, so the flag is already true while
                    // the chat is being ended.
                    ChatSessionDeactiveWhenAppResumes = true;
                    await chatManager.EndSessionAsync();
                }
                // The view store refresh is started without awaiting, so OnResume completes
                // without waiting for it.
                Utils.SafeFireAndForget(AppContainer.Resolve<IViewStoreRefreshManager>().InitiateViewStoreAsync());
            }
        }

        /// <summary>
        /// Passes a null platform initializer, so no platform-specific registrations are added
        /// through it.
        /// </summary>
        public App() : this(null) { }
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Runs after RegisterTypes, so AppContainer is already set when services are resolved
        /// here.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            VersionTracking.Track();
            // Feature flags must be set before any page using CarouselView or brushes is created,
            // hence before the first navigation below.
            Device.SetFlags(new List<string>
            {
                "CarouselView_Experimental",
                "Brush_Experimental"
            });

            var eventAggregator = AppContainer.Resolve<IEventAggregator>();
            // The handler is marshalled to the UI thread, so publishing SessionExpireEvent from a
            // background task can still navigate safely; the absolute URI resets the stack to the
            // landing page.
            eventAggregator.GetEvent<SessionExpireEvent>()
                .Subscribe(
                    async () =>
                    {
                        await NavigationService.NavigateAsync("/NavigationPage/LandingView");
                    },
                    ThreadOption.UIThread
                );

            var themeService = AppContainer.Resolve<IThemeService>();
            // The theme is loaded before the first page is pushed, so that page is built with the
            // theme already applied.
            themeService.LoadTheme();
            _sessionStore = AppContainer.Resolve<ISessionStore>();
            // Each launch gets a new session id, the same as on every resume.
            _sessionStore.SessionId = Guid.NewGuid();
            var isSessionTimeout = _sessionStore.IsSessionTimedOut();
            // Example: a timed-out session gives "/NavigationPage/LandingView"; otherwise
            // "/MenuView/NavigationPage/TabView" builds MenuView containing a NavigationPage
            // containing TabView, each segment matching a name registered in RegisterViews.
            var navigationUri = isSessionTimeout ? "/NavigationPage/LandingView" : "/MenuView/NavigationPage/TabView";

            await NavigationService.NavigateAsync(navigationUri);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Both statics must be assigned before the helper calls, because every helper
            // registers through IoCContainer.
            IoCContainer = containerRegistry;
            AppContainer = Container;

            RegisterViews();
            RegisterServices();
            RegisterXamarinEssentialServices();
            RegisterDialogs();
        }

        /// <summary>
        /// Prism uses each view's type name as its navigation key, which is how segments such as
        /// "LandingView" and "TabView" in the URIs resolve. Views given a second type argument are
        /// bound to that view model explicitly.
        /// </summary>
        private void RegisterViews()
        {
            IoCContainer.RegisterForNavigation<NavigationPage>();
            IoCContainer.RegisterForNavigation<TabView>();
            IoCContainer.RegisterForNavigation<DashboardView>();
            IoCContainer.RegisterForNavigation<MenuView, MenuViewModel>();
            IoCContainer.RegisterForNavigation<SignInView, SignInViewModel>();
            IoCContainer.RegisterForNavigation<LandingView, LandingViewModel>();
            IoCContainer.RegisterForNavigation<BillingDashBoardView, BillingDashBoardViewModel>();
            IoCContainer.RegisterForNavigation<TermsAndConditionsView, TermsAndConditionsViewModel>();
            IoCContainer.RegisterForNavigation<ContactUsView, ContactUsViewModel>();
            IoCContainer.RegisterForNavigation<CustomerServiceView, CustomerServiceViewModel>();
            IoCContainer.RegisterForNavigation<ContactClaimsView, ContactClaimsViewModel>();
            IoCContainer.RegisterForNavigation<CustomWebView, CustomWebViewModel>();
            IoCContainer.RegisterForNavigation<ReportAClaimView, ReportAClaimViewModel>();
            IoCContainer.RegisterForNavigation<WhatToExpectView, WhatToExpectViewModel>();
            IoCContainer.RegisterForNavigation<RoadSideAssistanceView, RoadSideAssistanceViewModel>();
            IoCContainer.RegisterForNavigation<PolicyHomeView, PolicyHomeViewModel>();
            IoCContainer.RegisterForNavigation<AddExistingAutoPolicyView, AddExistingAutoPolicyViewModel>();
            IoCContainer.RegisterForNavigation<PolicyDetailsView, PolicyDetailsViewModel>();
            IoCContainer.RegisterForNavigation<DriverDetailView, DriverDetailViewModel>();
            IoCContainer.RegisterForNavigation<VehiclesDetailsView, VehiclesDetailsViewModel>();
            IoCContainer.RegisterForNavigation<VehicleCoverageView, VehicleCoverageViewModel>();
            IoCContainer.RegisterForNavigation<StartChatView, StartChatViewModel>();
            IoCContainer.RegisterForNavigation<ChatView, ChatViewModel>();
            IoCContainer.RegisterForNavigation<PolicyIdCardView, PolicyIdCardViewModel>();
            IoCContainer.RegisterForNavigation<BillingPaymentsView, BillingPaymentViewModel>();
            IoCContainer.RegisterForNavigation<PaymentHistoryView, PaymentHistoryViewModel>();
            IoCContainer.RegisterForNavigation<PaymentMethodsView, PaymentMethodsViewModel>();
            IoCContainer.RegisterForNavigation<SelectCardView, SelectCardViewModel>();
            IoCContainer.RegisterForNavigation<AddNewCardView, AddNewCardViewModel>();
            IoCContainer.RegisterForNavigation<BillPaymentAmountView, BillPaymentAmountViewModel>();
            IoCContainer.RegisterForNavigation<BillPaymentAmountView, BillPaymentAmountViewModel>();
            IoCContainer.RegisterForNavigation<CheckingAccountView, CheckingAccountViewModel>();
            IoCContainer.RegisterForNavigation<AddNewCheckingAccountView, AddNewCheckingAccountViewModel>();
            IoCContainer.RegisterForNavigation<ConfirmPaymentView, ConfirmPaymentViewModel>();
            IoCContainer.RegisterForNavigation<ConfirmPaymentViaCheckingAccountView, ConfirmPaymentViaCheckingAccountViewModel>();
            IoCContainer.RegisterForNavigation<MyProfileView, MyProfileViewModel>();

            IoCContainer.RegisterForNavigation<CaUserCancelledPolicyBlockView, CaUserCancelledPolicyBlockViewModel>();
            IoCContainer.RegisterForNavigation<QASettingScreenView, QASettingScreenViewModel>();
        }

        /// <summary>
        /// RegisterSingleton shares one instance for the app's lifetime; plain Register gives a new
        /// instance on each resolve, as with the theme, preference, profile, policy and chat
        /// service types here.
        /// </summary>
        private void RegisterServices()
        {
            IoCContainer.RegisterSingleton<ILogger, Logger>();
            IoCContainer.RegisterSingleton<ILocalCache, LocalCache>();
            IoCContainer.RegisterSingleton<ISecureCache, SecureCache>();
            IoCContainer.RegisterSingleton<IEncryptionService, EncryptionService>();
            IoCContainer.RegisterSingleton<IRestApiClient, RestApiClient>();
            IoCContainer.RegisterSingleton<IAddCardRestApiClient, AddCardRestApiClient>();
            IoCContainer.RegisterSingleton<ISessionStore, SessionStore>();
            IoCContainer.RegisterSingleton<IB2CAuthenticationService, B2CAuthenticationService>();
            IoCContainer.Register<IThemeService, ThemeService>();
            IoCContainer.Register<IApplicationPreferenceService, ApplicationPreferenceService>();
            IoCContainer.Register<IUserProfileService, UserProfileService>();
            IoCContainer.Register<IPolicyService, PolicyService>();
            IoCContainer.RegisterSingleton<IPollingManager, PollingManager>();
            IoCContainer.Register<IGenesisChatService, GenesisChatService>();
            IoCContainer.RegisterSingleton<IChatManager, ChatManager>();
            IoCContainer.RegisterSingleton<IPaymentManager, PaymentManager>();
            IoCContainer.RegisterSingleton<IBillingPaymentService, BillingPaymentService>();
            IoCContainer.RegisterSingleton<IPaymentHistoryServices, PaymentHistoryServices>();
            IoCContainer.RegisterSingleton<ICustomerCommService, CustomerCommService>();
            IoCContainer.RegisterSingleton<IViewStoreRefreshService, ViewStoreRefreshService>();
            IoCContainer.RegisterSingleton<IUserMigrationService, UserMigrationService>();
            IoCContainer.RegisterSingleton<IViewStoreRefreshManager, ViewStoreRefreshManager>();
        }

        /// <summary>
        /// Binds the Xamarin.Essentials interfaces to their implementation classes so services can
        /// take them as constructor dependencies instead of calling the static APIs. Each is
        /// registered transient.
        /// </summary>
        private void RegisterXamarinEssentialServices()
        {
            IoCContainer.Register<IConnectivity, ConnectivityImplementation>();
            IoCContainer.Register<ISecureStorage, SecureStorageImplementation>();
            IoCContainer.Register<IPreferences, PreferencesImplementation>();
            IoCContainer.Register<IDeviceInfo, DeviceInfoImplementation>();
            IoCContainer.Register<IFileSystem, FileSystemImplementation>();
            IoCContainer.Register<IVersionTracking, VersionTrackingImplementation>();
            IoCContainer.Register<IAppInfo, AppInfoImplementation>();
            IoCContainer.Register<IBrowser, BrowserImplementation>();
            IoCContainer.Register<IPhoneDialer, PhoneDialerImplementation>();
            IoCContainer.Register<IEmail, EmailImplementation>();
            IoCContainer.Register<IMainThread, MainThreadImplementation>();
        }

        /// <summary>
        /// Registers dialog views with their view models for Prism's dialog service, keyed by the
        /// view type name in the same way as navigation pages.
        /// </summary>
        private void RegisterDialogs()
        {
            IoCContainer.RegisterDialog<DialogView, DialogViewModel>();
            IoCContainer.RegisterDialog<DialogWithOneButtonView, DialogWithOneButtonViewModel>();
            IoCContainer.RegisterDialog<EndChatDialogView, EndChatDialogViewModel>();
            IoCContainer.RegisterDialog <IdCardAcceptanceDialogView, IdCardAcceptanceDialogViewModel>();
            IoCContainer.RegisterDialog<DialogViewWithTwoButtonView, DialogViewWithTwoButtonViewModel>();
        }

        /// <summary>
        /// Reads the account id and the Android and iOS app ids from configuration and bootstraps
        /// the analytics plugin with them. Any exception, from configuration lookup or bootstrap,
        /// is caught and written to the console, so a failure leaves IsEnsightenInitialized false
        /// and app start continues.
        /// </summary>
        private void SetUpEnsightenAnalytics()
        {
            try
            {
                string accountId = AppConfigurations.Instance().GetValue("analytics.ensighten.account_id");
                string androidAppId = AppConfigurations.Instance().GetValue("analytics.ensighten.android_app_id");
                string iOSAppId = AppConfigurations.Instance().GetValue("analytics.ensighten.iOS_app_id");

                FormsPlugin.Ensighten.Ensighten.Bootstrap(
                    accountId,
                    androidAppId,
                    iOSAppId);

                IsEnsightenInitialized = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                IsEnsightenInitialized = false;
            }
        }
    }
}
