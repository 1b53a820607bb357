/*
 * Drives the billing dashboard: it fetches the policy billing model, turns its billing status into
 * one of several widget layouts, and routes the widget's buttons to the payment, auto-pay, quote,
 * ID card, contact and policy-switch flows. On appearing, it either waits for a view store refresh
 * that is already running, by subscribing to that refresh's success, error and timeout events
 * (each of which starts a load), or it loads at once and syncs ID cards. Disappearing drops those
 * handlers and the cancellation source. Each successful load ends in LoadDashboardWidget, which
 * picks a SetupUIWidget method by status. That method writes the bindable message, dialer and
 * button properties and rebinds the link and round commands. The current model lives in
 * _policyBillingDetails, filled by LoadPolicyBillingData or TryUpdatedResponse, and the button
 * handlers read it after the widget has been built.
 */
using MvvmHelpers;
using Plugin.Fingerprint.Abstractions;
using Prism.Common;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;


using System.Globalization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Prism.Ioc;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    /// <summary>
    /// The base class is typed on the billing response so that lazy updates arrive through
    /// TryUpdatedResponse. IActiveAware exposes IsActive and IsActiveChanged so that the Prism host
    /// can mark this view model active or inactive.
    /// </summary>
    public class BillingDashBoardViewModel : BaseLazyUpdateViewModel<SAResponseModel<BillingHomeModel>>, Prism.IActiveAware
    {


        #region Private Fields


        private readonly IPolicyService _policyService;
        private readonly IBillingPaymentService _billingPaymentService;
        private readonly ILocalCache _localCache;
        private readonly IBrowser _browser;

        /// <summary>
        /// Unlike the injected services above, the session store, dialer, polling manager and
        /// refresh manager are resolved from the application container inside the constructor.
        /// </summary>
        private readonly ISessionStore _sessionStore;

        private readonly IPhoneDialer _phoneDialer;

        /// <summary>
        /// Reports whether a view store refresh is running and raises success, error and timeout
        /// events. OnAppearing subscribes to these only while a refresh is in progress.
        /// </summary>
        private readonly IViewStoreRefreshManager _viewStoreRefreshManager;
        private readonly IPollingManager _pollingManager;

        /// <summary>
        /// Supplies the token for billing loads and ID card sync. It is created in the constructor,
        /// set to null in OnDisappearing, and recreated in OnAppearing, so LoadPolicyBillingData
        /// expects it to be non-null when it runs.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The billing model last received, either from LoadPolicyBillingData or from
        /// TryUpdatedResponse. The widget setup methods and the button handlers read it directly
        /// rather than taking it as a parameter.
        /// </summary>
        private BillingHomeModel _policyBillingDetails;
        /// <summary>
        /// Created once in the constructor so that the auto-pay dialog always receives the same
        /// delegate for its contact button.
        /// </summary>
        readonly Action _contactAction;

        #endregion


        #region Public Properties
        /// <summary>
        /// These three commands are built once in the constructor. CustomLinkCommand and
        /// CustomRoundCommand, by contrast, are rebuilt each time the widget state changes.
        /// </summary>
        public CustomCommand GoToContactViewCommand { get; private set; }

        public CustomCommand TryAgainDashBoardDataCommand { get; private set; }
        public event EventHandler IsActiveChanged;

        public CustomCommand GotToViewInsuranceCammand { get; private set; }

        private string _firstName;
        private string _lastUpdatedDate;
        /// <summary>
        /// Becomes true only after a non-null model has been loaded and the widget built.
        /// ConnectivityChanged uses it to stop reloading, so a failed or empty load leaves it false
        /// and the next connectivity change retries.
        /// </summary>
        private bool _billingDataLoaded;

        /// <summary>
        /// Bound to the text link under the widget. Each setup method assigns the action for its
        /// state, for example auto-pay settings, payment history, make a payment or add an existing
        /// policy.
        /// </summary>
        public CustomCommand CustomLinkCommand
        {
            get => _customLinkCommand;
            set => SetProperty(ref _customLinkCommand, value);
        }


        /// <summary>
        /// Bound to the round button. It is assigned only by states that show that button; other
        /// states leave the previous command in place while the button is hidden.
        /// </summary>
        public CustomCommand CustomRoundCommand
        {
            get => _customRoundCommand;
            set => SetProperty(ref _customRoundCommand, value);
        }

        /// <summary>
        /// Each setup method replaces this with a new command doing the same thing, so the binding
        /// receives a property change on every widget rebuild.
        /// </summary>
        public CustomCommand ToggleActivePolicy
        {
            get => _toggleActivePolicy;
            set => SetProperty(ref _toggleActivePolicy, value);
        }


        #region Page Title
        /// <summary>
        /// Despite its name, this holds the full greeting that LoadDashboardWidget builds from
        /// PolicyOwnerName, not only a first name.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }


        /// <summary>
        /// Takes the view store refresh date string from the billing detail as-is, with no
        /// formatting applied.
        /// </summary>
        public string LastUpdatedDate
        {
            get { return _lastUpdatedDate; }
            set { SetProperty(ref _lastUpdatedDate, value); }
        }
        #endregion

        private bool _isActive;
        /// <summary>
        /// Passes RaiseIsActiveChanged to SetProperty as the change callback, so IsActiveChanged is
        /// raised together with the property change.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }

        #endregion

        /// <summary>
        /// Stores the injected services, builds the fixed commands, resolves the remaining services
        /// from the container, and starts a view store refresh. Because that refresh runs in the
        /// background from here, it may still be running when OnAppearing checks
        /// ViewStoreRefreshInProgress.
        /// </summary>
        public BillingDashBoardViewModel(INavigationService navigationService, 
            IDialogService dialogService, ILogger logger, IPolicyService policyService,
            IBillingPaymentService billingPaymentService,
            ILocalCache localCache, IBrowser browser) 
            : base(navigationService, dialogService, logger)
        {
            _policyService = policyService;
            _billingPaymentService = billingPaymentService;
            _localCache = localCache;
            _browser = browser;

            GoToContactViewCommand = new CustomCommand(async () => await GoToContactUsView());

            TryAgainDashBoardDataCommand = new CustomCommand(async () => await TryAgain());

            GotToViewInsuranceCammand = new CustomCommand(async () => await GoToIdCardView());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());

            _contactAction = new Action(Contact);

            Title = "Dashboard Screen";

            // The cast requires Application.Current to be a PrismApplicationBase. Any other
            // application type throws InvalidCastException during construction.
            _sessionStore = Prism.Ioc.IContainerProviderExtensions.Resolve<ISessionStore>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container);
            _phoneDialer = Prism.Ioc.IContainerProviderExtensions.Resolve<IPhoneDialer>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container);

            _pollingManager = Prism.Ioc.IContainerProviderExtensions.Resolve<IPollingManager>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container);

            _viewStoreRefreshManager = Prism.Ioc.IContainerProviderExtensions.Resolve<IViewStoreRefreshManager>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container);

            // Not awaited: the constructor returns at once, and completion is observed through the
            // manager's events and its in-progress flag.
            _viewStoreRefreshManager.InitiateViewStoreAsync().SafeFireAndForget();
            // Creating the source here gives a load started before the first OnAppearing a usable
            // token.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }


        }

        /// <summary>
        /// Runs when the refresh OnAppearing was waiting on succeeds. Loading at this point means
        /// the billing request sees the refreshed store.
        /// </summary>
        private void _viewStoreRefreshManager_ViewStoreRefreshCompletedWithSuccess()
        {
            LoadPolicyBillingData().SafeFireAndForget();
        }

        /// <summary>
        /// On timeout, the dashboard still loads so that the page does not stay empty or busy.
        /// </summary>
        private void ViewStoreRefreshManager_ViewStoreRefreshTimeout()
        {
            LoadPolicyBillingData().SafeFireAndForget();
        }

        /// <summary>
        /// Logs the error and alerts the user, but still loads so the widget shows whatever billing
        /// data is available.
        /// </summary>
        private void ViewStoreRefreshManager_ViewStoreRefreshCompletedWithError(string error)
        {

            Logger.Log("Error in ViewStore Refresh: " + error, null);
            ShowErrorAlert("We're sorry, there seems to have been an error. Please try again.");
            LoadPolicyBillingData().SafeFireAndForget();
        }


        /// <summary>
        /// Starts polling, then takes one of two paths. If a refresh is running, it subscribes and
        /// shows busy; otherwise it loads billing data and syncs ID cards straight away. Failures
        /// thrown synchronously while starting these calls are shown as an alert and reported.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (_cancellationTokenSource == null)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                }
                // Fire-and-forget: polling is started again each time the page appears.
                _pollingManager.Start().SafeFireAndForget();
                // While a refresh is running, the load is deferred to the three event handlers so
                // it does not read the store before the refresh finishes.
                if (_viewStoreRefreshManager.ViewStoreRefreshInProgress)
                {
                    _viewStoreRefreshManager.ViewStoreRefreshCompletedWithSuccess += _viewStoreRefreshManager_ViewStoreRefreshCompletedWithSuccess;
                    _viewStoreRefreshManager.ViewStoreRefreshCompletedWithError += ViewStoreRefreshManager_ViewStoreRefreshCompletedWithError;
                    _viewStoreRefreshManager.ViewStoreRefreshTimeout += ViewStoreRefreshManager_ViewStoreRefreshTimeout;
                    // The spinner stays on until LoadPolicyBillingData, triggered by one of the
                    // handlers, clears IsBusy in its finally block.
                    IsBusy = true;
                }
                else
                {
                    LoadPolicyBillingData().SafeFireAndForget();
                    // Runs alongside the billing load with the same cancellation token.
                    _policyService.SyncIdCards(true, _cancellationTokenSource.Token).SafeFireAndForget();
                }

                
            }
            catch (ServiceAuthenticationException serviceEx)
            {
                // Authentication failures are handled separately from other exceptions, but both
                // paths show the message and report it.
                ShowErrorAlert(serviceEx.Message);
                Analytics.ReportException(serviceEx, true);
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
        }

        /// <summary>
        /// Removes the three refresh handlers so that a refresh finishing after the page has left
        /// cannot start a load. The cancellation source is only dropped here; OnAppearing creates a
        /// new one.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _cancellationTokenSource = null;
            _viewStoreRefreshManager.ViewStoreRefreshCompletedWithSuccess -= _viewStoreRefreshManager_ViewStoreRefreshCompletedWithSuccess;
            _viewStoreRefreshManager.ViewStoreRefreshCompletedWithError -= ViewStoreRefreshManager_ViewStoreRefreshCompletedWithError;
            _viewStoreRefreshManager.ViewStoreRefreshTimeout -= ViewStoreRefreshManager_ViewStoreRefreshTimeout;
        }


        #region Commands

        /// <summary>
        /// Opens the ID card page for the current policy. It does nothing when offline, where the
        /// helper has already alerted the user, or before billing details have loaded.
        /// </summary>
        private async Task GoToIdCardView()
        {


            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            // Guards against the command firing before LoadPolicyBillingData or TryUpdatedResponse
            // has supplied a model with a billing detail.
            if (_policyBillingDetails?.BillingDetail == null)
            {
                return;
            }

            Analytics.TrackButtonTap("ID_Home", "Home", null, true);

            // The ID card page receives the summary id and source system as navigation parameters.
            var parameters = new NavigationParameters
            {
                { "PolicySummaryId", _policyBillingDetails.PolicySummaryId },
                { "PolicySourceSystem", _policyBillingDetails.PolicySourceSystem }
            };
            await NavigationService.NavigateAsync("PolicyIdCardView", parameters);
        }

        /// <summary>
        /// Bound to the retry command and also called after a payment-processing event. It reruns
        /// the full load, including the offline check.
        /// </summary>
        private async Task TryAgain()
        {
            await LoadPolicyBillingData();
        }

        /// <summary>
        /// After the base handling, the dashboard is reloaded so the widget can show the new
        /// payment status.
        /// </summary>
        protected override void PaymentProccesingEvent(string error)
        {
            base.PaymentProccesingEvent(error);
            TryAgain().SafeFireAndForget();
        }
        /// <summary>
        /// Records the tap, then opens the contact page without checking connectivity.
        /// </summary>
        private async Task GoToContactUsView()
        {
            Analytics.TrackButtonTap("Contact_home", "Home", null, true);

            await NavigationService.NavigateAsync("ContactUsView");
        }

        

        /// <summary>
        /// Used as the link action in the up-to-date (without auto-pay) and payment-in-progress
        /// states.
        /// </summary>
        private async Task ViewPaymentHistory()
        {
            Analytics.TrackButtonTap("PaymentHistoryView", "", null, false);

            await NavigationService.NavigateAsync("PaymentHistoryView");
        }
        #endregion

        /// <summary>
        /// Raised through the IsActive setter's change callback.
        /// </summary>
        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Bindable Payment Properties
        /// <summary>
        /// The due message is split into three bound parts so the amount can be styled on its own.
        /// For example, a due state shows "Your payment of ", then "$" followed by the amount, then
        /// " is due in".
        /// </summary>
        public string PaymentDueMessagePart1
        {
            get => _paymentDueMessagePart1;
            set => SetProperty(ref _paymentDueMessagePart1, value);
        }

        public string PaymentDueMessageAmount
        {
            get => _paymentDueMessageAmount;
            set => SetProperty(ref _paymentDueMessageAmount, value);
        }

        public string PaymentDueMessagePart2
        {
            get => _paymentDueMessagePart2;
            set => SetProperty(ref _paymentDueMessagePart2, value);
        }

        public string PaymentDueCancelMessage
        {
            get => _paymentDueCancelMessage;
            set => SetProperty(ref _paymentDueCancelMessage, value);
        }

        public bool IsPolicyCancelled
        {
            get => _isPolicyCancelled;
            set => SetProperty(ref _isPolicyCancelled, value);
        }

        public bool IsDialerVisible
        {
            get => _isDialerVisible;
            set => SetProperty(ref _isDialerVisible, value);
        }

        /// <summary>
        /// Upper bound for the dialer gauge. Dialervalue is its current fill, and Dialertext is the
        /// label drawn with it.
        /// </summary>
        public int DialerMaxValue
        {
            get => _dialerMaxValue;
            set => SetProperty(ref _dialerMaxValue, value);
        }

        public Xamarin.Forms.Color DialerForeColor
        {
            get => _dialerForeColor;
            set => SetProperty(ref _dialerForeColor, value);
        }

        public bool IsThumbVisible
        {
            get => _isThumbVisible;
            set => SetProperty(ref _isThumbVisible, value);
        }

        public bool IsPolicyCancelledMessage
        {
            get => _isPolicyCancelledMessage;
            set => SetProperty(ref _isPolicyCancelledMessage, value);
        }

        public string LinkButtontext
        {
            get => _linkButtontext;
            set => SetProperty(ref _linkButtontext, value);
        }
        /// <summary>
        /// Holds text for UI test automation that mirrors LinkButtontext with " Link" appended. Not
        /// every state that changes the link text updates this.
        /// </summary>
        public string LinkButtontextAutomationProperty
        {
            get => _linkButtontextAutomationProperty;
            set => SetProperty(ref _linkButtontextAutomationProperty, value);
        }

        public string Roundbuttontext
        {
            get => _roundbuttontext;
            set => SetProperty(ref _roundbuttontext, value);
        }

        public string Dialertext
        {
            get => _dialertext;
            set => SetProperty(ref _dialertext, value);
        }

        public int Dialervalue
        {
            get => _dialervalue;
            set => SetProperty(ref _dialervalue, value);
        }

        public bool IsLinkButtonVisible
        {
            get => _isLinkButtonVisible;
            set => SetProperty(ref _isLinkButtonVisible, value);
        }

        /// <summary>
        /// Starts as true and is never changed by the state setup methods.
        /// </summary>
        private bool _IsToggleButtonVisible = true;
        public bool IsToggleButtonVisible
        {
            get => _IsToggleButtonVisible;
            set => SetProperty(ref _IsToggleButtonVisible, value);
        }

        public bool IsRoundButtonVisible
        {
            get => _isRoundButtonVisible;
            set => SetProperty(ref _isRoundButtonVisible, value);
        }

        public ImageSource DialearImage
        {
            get => _dialearImage;
            set => SetProperty(ref _dialearImage, value);
        }

        public string DialearColor
        {
            get => _dialearColor;
            set => SetProperty(ref _dialearColor, value);
        }
        #endregion



        #region Private Methods
        /// <summary>
        /// Reloads after a connectivity change, but only until one load has succeeded. After that,
        /// later changes leave the widget as it is.
        /// </summary>
        protected override void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            base.ConnectivityChanged(sender, e);
            if (_billingDataLoaded)
            {
                //not fetch the data again if already fetched the data
                return;
            }
            LoadPolicyBillingData().SafeFireAndForget();
        }
        /// <summary>
        /// Loads the billing model and builds the widget, keeping IsBusy set for the duration. It
        /// returns without any request when offline, and it returns early, leaving
        /// _billingDataLoaded false, when the service gives back null.
        /// </summary>
        private async Task LoadPolicyBillingData()
        {
            // The same check lets ConnectivityChanged call this freely; a reconnect then triggers
            // the real load.
            if (IsOffline)
            {
                //no need to fetch the data in offline mode
                return;
            }
            try
            {
                // The finally block clears this on every exit path, including the null return and
                // any exception.
                IsBusy = true;

                // Uses the current cancellation source, which OnAppearing or the constructor must
                // have created.
                _policyBillingDetails = await _billingPaymentService.GetPolicyBillingDetailsAsync(_cancellationTokenSource.Token);
                if (_policyBillingDetails == null)
                {
                    return;
                }
                // Both analytics services get the user's identity before the widget is drawn: one
                // gets SubscriptionKey, the other gets Email.
                Prism.Ioc.IContainerProviderExtensions.Resolve<IFollowAnalyticsService>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container).SetUserId(_policyBillingDetails.SubscriptionKey);
                Analytics.SetUserId(_policyBillingDetails.Email);

                LoadDashboardWidget(_policyBillingDetails);

                // Set last, so a failure inside LoadDashboardWidget leaves the flag false and the
                // next connectivity change retries.
                _billingDataLoaded = true;
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation or a service error, is shown as an alert
                // with the exception's message and then reported.
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sets the page title fields, then dispatches on PolicyBillingStatus to exactly one state
        /// setup method. For Unknown it only reports, and any other status falls to default,
        /// leaving the widget properties unchanged.
        /// </summary>
        private void LoadDashboardWidget(BillingHomeModel billingModel)
        {
            // For example, a PolicyOwnerName of "Owner" gives "Hello, Owner!".
            FirstName = "Hello, " + _policyBillingDetails.PolicyOwnerName + "!";
            LastUpdatedDate = _policyBillingDetails.BillingDetail.ViewStoreRefreshDate;

            // The title fields are set before this check, so even without a billing detail the
            // greeting is shown; the widget itself stays as it was.
            if (billingModel.BillingDetail == null)
            { return; }

            // The status arrives already computed on the model. This method maps it to a layout
            // and performs no date arithmetic of its own.
            switch (billingModel.PolicyBillingStatus)
            {


                case PolicyBillingStatus.UpToDate: SetupUIWidgetForUptoDateState(billingModel.BillingDetail.IsAutoPayEnabled); break;
                case PolicyBillingStatus.PaymentInProgress: SetupUIWidgetForPaymentInProgressState(); break;
                // Days remaining and the maximum day count come from the billing detail, and they
                // drive the dialer fill.
                case PolicyBillingStatus.DaysLeftBeforeDueDate: SetupUIWidgetForDaysBeforeDueDateState(billingModel.BillingDetail.IsAutoPayEnabled, billingModel.BillingDetail.DaysLeftBeforeDueDate, billingModel.BillingDetail.DaysBefore); break;
                case PolicyBillingStatus.TodayIsDueDate: SetupUIWidgetForDueDateTodayState(billingModel.BillingDetail.IsAutoPayEnabled); break;
                case PolicyBillingStatus.DaysPassesAfterDueDate: SetupUIWidgetForDaysPassedAfterDueDateState(billingModel.BillingDetail.DaysRemainingInPolicyCancallation, billingModel.BillingDetail.MaxGracePeriodInDays); break;
                case PolicyBillingStatus.PolicyIsCancalledButReInstatable: SetupUIWidgetForPolicyCancalledButReinstatableState(); break;
                case PolicyBillingStatus.PolicyIsCancalledAndNotReInstatable: SetupUIWidgetForPolicyCancaledAndNotReinstatable(); break;
                case PolicyBillingStatus.PolicyIsCancalledAndNotReInstatableWithPendingDueAmount: SetupUIWidgetForPolicyCancaledAndNotReinstatableWithDueAmount(); break;

                // Leaves the widget unchanged and reports a synthetic exception, passing the
                // model's ToString text under the "error" key.
                case PolicyBillingStatus.Unknown:
                    Dictionary<string, string> errorValue = new Dictionary<string, string>();
                    errorValue.Add("error", billingModel.ToString());
                    Analytics.ReportException(new Exception("Unknown Policy Billing Status"), true, errorValue);
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Shows the thumbs-up icon with no dialer or round button. The link goes to auto-pay
        /// settings when auto-pay is on and to payment history when it is off.
        /// </summary>
        private void SetupUIWidgetForUptoDateState(bool isAutoPayEnabled)
        {
            PaymentDueMessagePart1 = "Your account is up-to-date.";
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = false;
            IsThumbVisible = true;
            DialearImage = ImageSource.FromFile("icon_thumbs_up");
            IsDialerVisible = false;
            Dialervalue = 0;
            IsPolicyCancelled = false;
            IsLinkButtonVisible = true;
            IsRoundButtonVisible = false;

            // The visible text, the automation text and the command are all chosen by the same
            // flag, so they always agree.
            LinkButtontext = isAutoPayEnabled ? "View auto pay settings" : "Payment History";
            LinkButtontextAutomationProperty = isAutoPayEnabled ? "View auto pay settings Link" : "Payment History Link";
            CustomLinkCommand = isAutoPayEnabled
                ? new CustomCommand(async () => await ViewAutoPaySettings())
                : new CustomCommand(async () => await ViewPaymentHistory());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());

        }

        /// <summary>
        /// Shows the amount being processed, a processing icon and a payment history link, with the
        /// dialer hidden.
        /// </summary>
        private void SetupUIWidgetForPaymentInProgressState()
        {
            // Parsed with the invariant culture, so a value like "12.5" reads as 12.5 regardless
            // of device locale, and the next line renders it as "$12.50".
            double duePaymentAmount = Convert.ToDouble(_policyBillingDetails.BillingDetail.PaymentProcessingAmount, CultureInfo.InvariantCulture);
            PaymentDueMessagePart1 = "Your payment of ";
            PaymentDueMessageAmount = "$" + duePaymentAmount.ToString("0.00");
            PaymentDueMessagePart2 = " is processing.";
            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = false;
            IsPolicyCancelled = false;
            IsThumbVisible = true;
            IsDialerVisible = false;
            Dialervalue = 0;
            IsLinkButtonVisible = true;
            IsRoundButtonVisible = false;
            LinkButtontext = "Payment History";
            LinkButtontextAutomationProperty = "Payment History Link";
            DialearImage = ImageSource.FromFile("icon_payment_processing");
            CustomLinkCommand = new CustomCommand(async () => await ViewPaymentHistory());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());
        }

        /// <summary>
        /// Shows the due amount and a dialer counting the days left against the allowed window. The
        /// wording and the link target depend on whether auto-pay is on.
        /// </summary>
        private void SetupUIWidgetForDaysBeforeDueDateState(bool isAutoPayEnabled, int daysBeforeDueDate, int maxAllowedDaysBeforeDueDate)
        {
            if (isAutoPayEnabled)
            {
                PaymentDueMessagePart1 = "Your payment of ";
                // CalculatedDueAmount is appended as-is after the dollar sign, without the
                // two-decimal formatting used in the processing state.
                PaymentDueMessageAmount = "$" + _policyBillingDetails.BillingDetail.CalculatedDueAmount;
                PaymentDueMessagePart2 = " will process automatically in";


            }
            else
            {
                PaymentDueMessagePart1 = "Your payment of ";
                PaymentDueMessageAmount = "$" + _policyBillingDetails.BillingDetail.CalculatedDueAmount;
                PaymentDueMessagePart2 = " is due in";
            }

            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = false;

            IsDialerVisible = true;
            // For example, 5 days left out of 10 fills half the dialer (value 5, max 10) and
            // labels it "5 Days".
            Dialervalue = daysBeforeDueDate;
            DialerMaxValue = maxAllowedDaysBeforeDueDate;
            DialerForeColor = Xamarin.Forms.Color.FromHex("#17846F");
            // Only values greater than 1 take the plural: 3 gives "3 Days", while 1 and 0 give "1
            // Day" and "0 Day".
            Dialertext = daysBeforeDueDate > 1 ? String.Format("{0} {1}", daysBeforeDueDate, "Days") : String.Format("{0} {1}", daysBeforeDueDate, "Day");
            IsPolicyCancelled = false;
            IsThumbVisible = false;
            IsLinkButtonVisible = true;

            LinkButtontext = isAutoPayEnabled ? "View auto pay settings" : "Make a payment";
            LinkButtontextAutomationProperty = isAutoPayEnabled ? "View auto pay settings Link" : "Make a payment Link";
            IsRoundButtonVisible = false;

            CustomLinkCommand = isAutoPayEnabled
                ? new CustomCommand(async () => await ViewAutoPaySettings())
                : new CustomCommand(async () => await MakePaymentNow());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());

        }

        /// <summary>
        /// Fills the dialer completely and labels it "Today". With auto-pay on, the link to
        /// auto-pay settings is shown; without auto-pay, only the round "Make a payment" button is
        /// shown.
        /// </summary>
        private void SetupUIWidgetForDueDateTodayState(bool isAutoPayEnabled)
        {
            PaymentDueMessagePart1 = "Your payment of ";
            PaymentDueMessageAmount = "$" + _policyBillingDetails.BillingDetail.CalculatedDueAmount;
            PaymentDueMessagePart2 = " is due";
            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = false;

            IsDialerVisible = true;
            // Setting both to 1 draws a full gauge regardless of any day counts.
            DialerMaxValue = Dialervalue = 1;
            Dialertext = "Today";
            DialerForeColor = Xamarin.Forms.Color.FromHex("#EB730A");
            IsPolicyCancelled = false;
            IsThumbVisible = false;
            // This value is provisional; the auto-pay branch below decides the final visibility of
            // the link and round buttons.
            IsLinkButtonVisible = false;

            Roundbuttontext = "Make a payment";

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());

            if (isAutoPayEnabled)
            {
                IsRoundButtonVisible = false;
                IsLinkButtonVisible = true;
                LinkButtontext = "View auto pay settings";
                LinkButtontextAutomationProperty = "View auto pay settings Link";

                CustomLinkCommand = new CustomCommand(async () => await ViewAutoPaySettings());
            }
            else
            {
                IsRoundButtonVisible = true;
                IsLinkButtonVisible = false;
                CustomRoundCommand = new CustomCommand(async () => await MakePaymentNow());

            }
        }

        /// <summary>
        /// Shows the overdue amount and due date, a cancellation warning, and a dialer that fills
        /// as the grace period is used up. The only action is the round payment button.
        /// </summary>
        private void SetupUIWidgetForDaysPassedAfterDueDateState(int daysRemainingBeforeCancallation, int maxAllowedDaysAfterDueDate)
        {
            PaymentDueMessagePart1 = "Your payment of ";

            PaymentDueMessageAmount = "$" + _policyBillingDetails.BillingDetail.CalculatedDueAmount;
            // The due date is shown as month/day/two-digit year using the "MM/dd/yy" pattern.
            PaymentDueMessagePart2 = String.Format(" was due on {0}", _policyBillingDetails.BillingDetail.DueDate.DateTime.Date.ToString("MM/dd/yy"));
            PaymentDueCancelMessage = "Pay to avoid cancellation in";
            IsPolicyCancelledMessage = true;

            IsDialerVisible = true;
            // The dialer shows days already used rather than days remaining. For example, a grace
            // period of 10 with 4 days left gives a value of 6 out of 10, while the label below
            // reads "4 Days".
            Dialervalue = (maxAllowedDaysAfterDueDate - daysRemainingBeforeCancallation);
            DialerMaxValue = maxAllowedDaysAfterDueDate;
            DialerForeColor = Xamarin.Forms.Color.FromHex("#C42730");
            Dialertext = daysRemainingBeforeCancallation > 1 ? String.Format("{0} {1}", daysRemainingBeforeCancallation, "Days") : String.Format("{0} {1}", daysRemainingBeforeCancallation, "Day");
            IsThumbVisible = false;
            IsPolicyCancelled = false;
            IsLinkButtonVisible = false;
            LinkButtontext = String.Empty;
            IsRoundButtonVisible = true;
            Roundbuttontext = "Make a payment";
            CustomRoundCommand = new CustomCommand(async () => await MakePaymentNow());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());
        }

        /// <summary>
        /// Cancelled, but payment can still reinstate the policy. The cancellation date and the
        /// instruction are combined into the first message part, and the round button starts a
        /// payment.
        /// </summary>
        private void SetupUIWidgetForPolicyCancalledButReinstatableState()
        {
            IsPolicyCancelled = true;

            // Uses the model's top-level CancelledDate, not the one on the billing detail.
            PaymentDueMessagePart1 = String.Format("Your policy was cancelled on {0}.", _policyBillingDetails.CancelledDate.DateTime.Date.ToString("MM/dd/yy")) + " Make a payment immediately to reinstate your policy.";
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = false;

            IsThumbVisible = true;
            IsDialerVisible = false;
            Dialervalue = 0;
            IsLinkButtonVisible = false;
            IsRoundButtonVisible = true;
            Roundbuttontext = "Make a payment";
            DialearImage = ImageSource.FromFile("icon_alert_circle");

            CustomRoundCommand = new CustomCommand(async () => await MakePaymentNow());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());
        }

        /// <summary>
        /// Cancelled for good with nothing owed. The round button opens a quote in the browser and
        /// the link goes to adding an existing policy.
        /// </summary>
        private void SetupUIWidgetForPolicyCancaledAndNotReinstatable()
        {
            IsPolicyCancelled = true;
            PaymentDueMessagePart1 = String.Format("Your policy was cancelled on {0} and can not be reinstated.", _policyBillingDetails.CancelledDate.DateTime.Date.ToString("MM/dd/yy"));
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = false;

            IsThumbVisible = true;
            IsDialerVisible = false;
            Dialervalue = 0;
            IsLinkButtonVisible = true;
            IsRoundButtonVisible = true;
            Roundbuttontext = "Get a quote";
            LinkButtontext = "Add Existing Auto Policy";
            LinkButtontextAutomationProperty = "Add Existing Auto Policy Link";
            DialearImage = ImageSource.FromFile("icon_cancel_circle");

            CustomRoundCommand = new CustomCommand(async () => await GetQuote());
            CustomLinkCommand = new CustomCommand(async () => await AddExistingAutoPolicy());

            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());
        }

        /// <summary>
        /// Cancelled for good with an amount still owed. Compared with the previous state, payment
        /// moves to the round button and the quote becomes the link; it also sets
        /// IsPolicyCancelledMessage.
        /// </summary>
        private void SetupUIWidgetForPolicyCancaledAndNotReinstatableWithDueAmount()
        {
            IsPolicyCancelled = true;
            PaymentDueMessagePart1 = String.Format("Your policy was cancelled on {0} and can not be reinstated.", _policyBillingDetails.CancelledDate.DateTime.Date.ToString("MM/dd/yy"));
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            PaymentDueCancelMessage = string.Empty;
            IsPolicyCancelledMessage = true;
            IsThumbVisible = true;
            IsDialerVisible = false;
            Dialervalue = 0;
            IsLinkButtonVisible = true;
            IsRoundButtonVisible = true;
            Roundbuttontext = "Make a payment";
            LinkButtontext = "Get a quote";
            LinkButtontextAutomationProperty = "Get a quote Link";
            DialearImage = ImageSource.FromFile("icon_cancel_circle");

            CustomRoundCommand = new CustomCommand(async () => await MakePaymentNow());
            CustomLinkCommand = new CustomCommand(async () => await GetQuote());
            ToggleActivePolicy = new CustomCommand(async () => await ToggleActivePolicyNow());
        }

        
        /// <summary>
        /// Navigates without a connectivity check; the tap is tracked with an empty screen name.
        /// </summary>
        private async Task AddExistingAutoPolicy()
        {
            Analytics.TrackButtonTap("Add Existing Auto Policy", "", null, false);

            await NavigationService.NavigateAsync("AddExistingAutoPolicyView");
        }

        /// <summary>
        /// Opens the configured quote URL in the external browser. A malformed URL or a browser
        /// failure is reported only, and the user sees no alert.
        /// </summary>
        private async Task GetQuote()
        {
            Analytics.TrackButtonTap("Quote", "Home", null, true);
            try
            {
                Uri uri = new Uri(AppConfigurations.Instance().GetValue("getAQuoteUrl"));
                await _browser.OpenAsync(uri, BrowserLaunchMode.External);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }

        }

        /// <summary>
        /// Chooses an analytics label for the payment tap, then routes either to a how-to-pay web
        /// page or to the payment amount page. A missing billing detail in the session store raises
        /// a user-facing alert; any other failure is reported without one.
        /// </summary>
        private async Task MakePaymentNow()
        {
            try
            {
                // This guard reads the session profile, which in this class is assigned only by
                // TryUpdatedResponse, while the checks below read _policyBillingDetails.
                var billingDetail = _sessionStore.UserProfile?.BillingDetail;
                if (billingDetail == null)
                {
                    throw new CustomSAException("There is some error fetching billing detail, Please try again.");
                }

                // The label starts from the due date: earlier than now gives "overdue_payment",
                // otherwise "active_manual". A cancelled policy then overrides it with "cancelled"
                // or "cancelled_reinstate", depending on IsReinstated.
                string paymentState = billingDetail.DueDate < DateTime.Now ? "overdue_payment" : "active_manual";

                if (this._policyBillingDetails.IsCancelled && !this._policyBillingDetails.BillingDetail.IsReinstated)
                {
                    paymentState = "cancelled";
                }
                else if (this._policyBillingDetails.IsCancelled && this._policyBillingDetails.BillingDetail.IsReinstated)
                {
                    paymentState = "cancelled_reinstate";
                }
                Analytics.TrackButtonTap(paymentState, "Home", null, true);

                // Only when both the no-card and the no-card-account flags are true is the user
                // sent to the configured how-to-pay page instead of the payment flow.
                if (_policyBillingDetails.BillingDetail.IsNoCc && _policyBillingDetails.BillingDetail.IsNoCardAccount)
                {
                    var url = AppConfigurations.Instance().GetValue("HowtoPayLink");
                    var parameters = new NavigationParameters();
                    parameters.Add("Url", url);
                    // The page opens modally, with the configured URL passed under the "Url"
                    // parameter.
                    await NavigationService.NavigateAsync("CustomWebView", parameters, useModalNavigation: true, animated: true);
                }
                else
                {
                    await NavigationService.NavigateAsync("BillPaymentAmountView");
                }
            }
            catch (CustomSAException ex)
            {
                // Only this custom exception type produces an alert, and it is also reported as
                // non-fatal.
                ShowErrorAlert(ex.Message);

                Analytics.ReportException(ex, false);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, false);
            }

        }

        /// <summary>
        /// Sets the static App.CanToggleActivePolicy flag before navigating, so it is already true
        /// by the time navigation to the policy home page runs.
        /// </summary>
        private async Task ToggleActivePolicyNow()
        {
            App.CanToggleActivePolicy = true;
            await NavigationService.NavigateAsync("PolicyHomeView");
        }

        /// <summary>
        /// When online, it marks the policy detail for polling and then branches on
        /// PolicySourceSystem. One literal value shows a dialog with a contact button, a second
        /// opens an automatic-payments web page inside the app, and any other value opens the
        /// configured external link in the system browser.
        /// </summary>
        private async Task ViewAutoPaySettings()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            Analytics.TrackButtonTap("active_recur",
                                    "Home", null, true);

            // Flags the policy summary for the polling manager, since auto-pay changes made in the
            // flows below happen outside this page.
            _pollingManager.MarkRequestForPolling(PollingRequest.PolicyDetail, _policyBillingDetails.PolicySummaryId.ToString(),"");
            if (_policyBillingDetails.PolicySourceSystem.Equals("PolicyOne"))
            {
                // This dialog uses resource strings and hands over _contactAction, so its contact
                // button calls Contact.
                DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                    {
                        { "title", AppResources.California_Dialog_Title },
                        { "message", AppResources.California_Dialog_Description },
                        { "highlightMessage", AppResources.California_Dialog_Contact_Number },
                        { "contactAction", _contactAction },
                        { "okButton", AppResources.California_Dialog_Dismiss_Button }
                    });



            }
            else if (_policyBillingDetails.PolicySourceSystem.Equals("AutoPilot"))
            {
                var pmUrl = AppConfigurations.Instance().GetValue("PMExternalLink");
                // The page path and the policy number are appended directly to the configured base
                // link, with no encoding of the number.
                pmUrl += "automaticpayments";
                pmUrl += "&policyNumber=" + _policyBillingDetails.PolicyNumber;
                var parameters = new NavigationParameters();
                parameters.Add("Url", pmUrl);
                parameters.Add("Title", "Automatic Payments");
                await NavigationService.NavigateAsync("CustomWebView", parameters, useModalNavigation: true, animated: true);
            }
            else
            {
                var ampUrl = AppConfigurations.Instance().GetValue("AMPExternalLink");
                // Resolves the browser from the container instead of using the injected _browser
                // field.
                await Prism.Ioc.IContainerProviderExtensions.Resolve<IBrowser>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container).OpenAsync(ampUrl, BrowserLaunchMode.SystemPreferred);
            }

        }

        /// <summary>
        /// Invoked by the dialog's contact button. It tracks the tap and opens the phone dialer
        /// with the resource phone number.
        /// </summary>
        private void Contact()
        {
            Analytics.TrackButtonTap("Dialog Contact Button", "", null, false);

            try
            {
                // Each failure from the dialer, whether a null argument, an unsupported feature or
                // anything else, is reported the same way; the user sees no alert.
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (ArgumentNullException ex)
            {
                Analytics.ReportException(ex, true);
            }
            catch (FeatureNotSupportedException ex)
            {
                Analytics.ReportException(ex, true);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex, true);
            }
        }


        #region backingFields

        /// <summary>
        /// Backing fields for the bindable properties above. The setup methods write them only
        /// through the properties, so bindings receive change notifications.
        /// </summary>
        private CustomCommand _customLinkCommand;
        private CustomCommand _customRoundCommand;
        private CustomCommand _toggleActivePolicy;

        private string _paymentDueMessagePart1;
        private string _paymentDueMessageAmount;
        private string _paymentDueMessagePart2;
        private string _paymentDueCancelMessage;
        private bool _isPolicyCancelled;
        private bool _isDialerVisible;
        private int _dialerMaxValue;
        private Xamarin.Forms.Color _dialerForeColor;
        private bool _isThumbVisible;
        private bool _isPolicyCancelledMessage;
        private string _linkButtontext;
        private string _linkButtontextAutomationProperty;
        private string _roundbuttontext;
        private string _dialertext;
        private int _dialervalue;
        private bool _isLinkButtonVisible;
        private bool _isRoundButtonVisible;
        private ImageSource _dialearImage;
        private string _dialearColor;
        #endregion

        /// <summary>
        /// Receives an updated billing response after the base class has handled it. The response
        /// is stored in both the session profile and _policyBillingDetails, then the widget is
        /// rebuilt, without the busy flag or _billingDataLoaded being set.
        /// </summary>
        protected override void TryUpdatedResponse(IResponseModel obj)
        {
            base.TryUpdatedResponse(obj);

            // The hard cast throws InvalidCastException if the base passes any other response
            // type. The pattern match then skips a null Result.
            if (((SAResponseModel<BillingHomeModel>)obj).Result is BillingHomeModel response && response != null)
            {
                // This is the assignment that MakePaymentNow relies on for its billing detail
                // check.
                _sessionStore.UserProfile = response;
                _policyBillingDetails = response;
                LoadDashboardWidget(_policyBillingDetails);
            }
        }

        /// <summary>
        /// When the QA setting flag in the local cache is on, cached QA values overwrite fields of
        /// the given model in place. When the flag is off, the model is left untouched.
        /// </summary>
        private void OverrideQASettingValueIfEnabled(BillingHomeModel homeModel)
        {
            // A missing cache entry reads as the default false here, so the override stays off
            // unless the flag was explicitly stored as true.
            if (!_localCache.Get<bool>(QASettingScreenViewModel.QASettingEnabledKey))
            {
                return;
            }

            // Values are copied field by field, with the cancelled date written to both the model
            // and its billing detail.
            var QASettings = _localCache.Get<QASettingModel>(QASettingScreenViewModel.QASettingDataKey);

            homeModel.PolicyStatus = QASettings.PolicyStatus;
            homeModel.BillingDetail.DueDate = QASettings.DueDate;
            homeModel.BillingDetail.IsAutoPayEnabled = QASettings.IsAutoPayEnabled;
            homeModel.BillingDetail.SystemDate = QASettings.SystemDate;
            homeModel.BillingDetail.PaymentStatus = QASettings.PaymentStatus;
            homeModel.IsCancelled = QASettings.IsCancalled;
            homeModel.BillingDetail.IsReinstated = QASettings.IsReinstated;
            homeModel.BillingDetail.CancelledDate = QASettings.CancelledDate;
            homeModel.CancelledDate = QASettings.CancelledDate;
            homeModel.BillingDetail.DueAmount = QASettings.DueAmount;
            homeModel.BillingDetail.IsNoCc = QASettings.IsNoCC;
            homeModel.BillingDetail.IsNoCardAccount = QASettings.IsNoCheck;
            // TotalDays is rounded to the nearest short, with halves going to the even value: 10.4
            // days gives 10 and 2.5 gives 2. A cancelled date earlier than the system date gives a
            // negative value, and a span outside the short range throws OverflowException.
            homeModel.BillingDetail.DaysAfter = Convert.ToInt16( QASettings.CancelledDate.Subtract(QASettings.SystemDate).TotalDays);
            

        }
        #endregion
    }
}
