/*
 * Drives the billing and payments screen. It fetches the policy billing summary through the
 * billing payment service, keeps it in policyBillingDetails, and maps its PolicyBillingStatus onto
 * bindable message parts and visibility flags. Loading starts in the constructor and again each
 * time the page appears. If a view-store refresh is still running, the page instead waits for the
 * refresh manager's success, error or timeout event, and each of those triggers a reload. Commands
 * send the user to payment history, payment methods, making a payment, automatic payments or a
 * quote, and most of them first check connectivity or that billing data has loaded.
 */
using System.Globalization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MvvmHelpers;
using Prism.Commands;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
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
using Galbera.ServicingPortal.Mobile.Core.Services.PollingManager;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
using Xamarin.Forms;
using Xamarin.Essentials.Interfaces;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    /// <summary>
    /// The base class is closed over SAResponseModel&lt;BillingHomeModel&gt;, which is the type
    /// TryUpdatedResponse casts incoming responses to before reading Result.
    /// </summary>
    public class BillingPaymentViewModel : BaseLazyUpdateViewModel<SAResponseModel<BillingHomeModel>>
    {
        /// <summary>
        /// Shared state for the whole screen. LoadPolicyBillingData and TryUpdatedResponse assign
        /// it, while the commands, the setup methods and PaymentDueMessageColor read it. It stays
        /// null until the first successful load.
        /// </summary>
        private BillingHomeModel policyBillingDetails;
        /// <summary>
        /// Delegate handed to the one-button dialog as "contactAction", so the dialog can invoke
        /// Contact without referencing this view model.
        /// </summary>
        private readonly Action _contactAction;
        private readonly IBillingPaymentService _billingPaymentService;
        private readonly ISessionStore _sessionStore;
        private readonly ILocalCache _localCache;
        private readonly IPhoneDialer _phoneDialer;

        private readonly IBrowser _browser;

        private readonly IViewStoreRefreshManager _viewStoreRefreshManager;
        private readonly IPollingManager _pollingManager;
        
        /// <summary>
        /// Its Token is passed to the billing service. It is created in the constructor and
        /// recreated in OnAppearing whenever OnDisappearing has cleared it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public CustomCommand ViewPaymentHistoryCommand { get; private set; }
        public CustomCommand GoToPaymentMethodsCommand { get; private set; }
        public CustomCommand GoToMakePaymentViewCommand { get; private set; }

        public CustomCommand GetAQuoteViewCommand { get; private set; }
        public CustomCommand TryAgainBillingDataCommand { get; private set; }
        public CustomCommand GetQuoteCommand { get; private set; }
        public CustomCommand GoToAutopayCommand { get; private set; }

        /// <summary>
        /// The phone dialer, view-store refresh manager and polling manager are resolved directly
        /// from the application container. This requires Application.Current to be a
        /// PrismApplication; any other type makes the cast throw InvalidCastException.
        /// </summary>
        public BillingPaymentViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IBillingPaymentService billingPaymentService,
            ISessionStore sessionStore, ILocalCache localCache, IBrowser browser) : base(navigationService, dialogService, logger)
        {
            // Shows the busy state immediately, so the page appears loading until the un-awaited
            // load below clears IsBusy in its finally block.
            IsBusy = true;
            Title = "BillingPaymentsView";
            _billingPaymentService = billingPaymentService;
            _sessionStore = sessionStore;
            _localCache = localCache;
            _phoneDialer = ((PrismApplication)Application.Current).Container.Resolve<IPhoneDialer>();
            _viewStoreRefreshManager = ((PrismApplication)Application.Current).Container.Resolve<IViewStoreRefreshManager>();
            _pollingManager = ((PrismApplication)Application.Current).Container.Resolve<IPollingManager>();
            _browser = browser;

            _contactAction = Contact;
            ViewPaymentHistoryCommand = new CustomCommand(async () => await ViewPaymentHistory());
            GoToPaymentMethodsCommand = new CustomCommand(async () => await GoToPaymentMethodsScreen());
            GoToMakePaymentViewCommand = new CustomCommand(async () => await GoToMakePaymentView());
            GetAQuoteViewCommand = new CustomCommand(async () => await GetAQuoteView());
            TryAgainBillingDataCommand = new CustomCommand(async () => await TryAgainBillingData());
            GoToAutopayCommand = new CustomCommand(async () => await GoToAutoPaymentWebView());
            // Both options start visible so the buttons exist before any data arrives.
            // LoadDashboardWidget later sets them per billing status.
            DisplayMakeAPaymentOption = true;
            DisplayPaymentMethodsOption = true;

            // Makes sure the token source exists before LoadPolicyBillingData reads its Token.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // Starts the load without awaiting it, so the constructor returns at once.
            // LoadPolicyBillingData catches its own exceptions, so nothing surfaces here.
            Utils.SafeFireAndForget(LoadPolicyBillingData());
        }

        
        /// <summary>
        /// Unlike the other commands, this one does no connectivity check. A missing or malformed
        /// configured URL (Uri constructor exception) or a browser failure is reported to analytics
        /// and swallowed, so the tap simply does nothing visible.
        /// </summary>
        private async Task GetAQuoteView()
        {
            Analytics.TrackButtonTap("Get A Quote Button");

            try
            {
                var uri = new Uri(AppConfigurations.Instance().GetValue("getAQuoteUrl"));
                await _browser.OpenAsync(uri, Xamarin.Essentials.BrowserLaunchMode.External);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex);
            }
        }

        /// <summary>
        /// Returns early when offline. Otherwise it marks the policy detail for polling and then
        /// branches on PolicySourceSystem: one value shows a contact dialog, another opens an
        /// in-app web view, and any other value opens an external link. For example, with a
        /// configured base value B and policy number 123, the web view URL becomes B +
        /// "automaticpayments&amp;policyNumber=123".
        /// </summary>
        private async Task GoToAutoPaymentWebView()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            Analytics.TrackButtonTap("auto_pay", "Home");

            // Registered before the branch, so the polling manager refreshes policy details
            // whichever route the user takes.
            _pollingManager.MarkRequestForPolling(PollingRequest.PolicyDetail, policyBillingDetails.PolicySummaryId.ToString(), "");

            // string.Equals is case-sensitive and ordinal, so any other casing falls through to
            // the final else branch.
            if(policyBillingDetails.PolicySourceSystem.Equals("PolicyOne"))
            {
                DialogService.ShowDialog(
                    "DialogWithOneButtonView",
                    new DialogParameters
                    {
                        { "title", AppResources.California_Dialog_Title },
                        { "message", AppResources.California_Dialog_Description },
                        { "highlightMessage",AppResources.California_Dialog_Contact_Number},
                        { "contactAction", _contactAction },
                        { "okButton", AppResources.California_Dialog_Dismiss_Button }
                    });
            }
            else if (policyBillingDetails.PolicySourceSystem.Equals("AutoPilot"))
            {
                var uri = AppConfigurations.Instance().GetValue("PMExternalLink");
                uri = uri + "automaticpayments";
                uri = uri + "&policyNumber=" + policyBillingDetails.PolicyNumber;
                var parameters = new NavigationParameters
                    {
                        { "Url", uri }, { "Title", "Automatic Payments" }
                    };
                await NavigationService.NavigateAsync("CustomWebView", parameters, true);
            }
            else
            {
                string uri = AppConfigurations.Instance().GetValue("AMPExternalLink");
                // Resolves a browser from the container instead of using _browser, and uses
                // SystemPreferred launch mode, whereas GetAQuoteView uses External.
                await ((PrismApplication)Application.Current).Container.Resolve<IBrowser>().OpenAsync(uri, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
               
        }
        /// <summary>
        /// Runs when the user taps the contact number in the dialog opened by
        /// GoToAutoPaymentWebView. Every exception, including an unsupported dialer, is reported
        /// and swallowed so the dialog's callback never throws.
        /// </summary>
        private void Contact()
        {
            Analytics.TrackButtonTap("Dialog Contact Button");
            try
            {
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (ArgumentNullException anEx)
            {
                Analytics.ReportException(anEx);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
                Analytics.ReportException(ex);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex);
            }
        }
        /// <summary>
        /// Bound to the retry action. It reruns the same load, which toggles IsBusy and re-renders
        /// the widget when it succeeds.
        /// </summary>
        private async Task TryAgainBillingData()
        {
            await LoadPolicyBillingData();
        }

        /// <summary>
        /// Checks run in order: connectivity first, then that billing detail has loaded. Missing
        /// detail throws CustomSAException, which the first catch turns into an alert. Both catch
        /// blocks show the message and report the exception.
        /// </summary>
        private async Task GoToMakePaymentView()
        {
            try
            {
                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                if (policyBillingDetails?.BillingDetail == null)
                {
                    throw new CustomSAException("There is some error fetching billing detail, Please try again.");
                }

                Analytics.TrackButtonTap("make_pay", "home");

                // The how-to-pay page is used only when both flags are true. If only one is true,
                // the user goes to the normal amount screen.
                if (policyBillingDetails.BillingDetail.IsNoCc && policyBillingDetails.BillingDetail.IsNoCardAccount)
                {
                    var uri = AppConfigurations.Instance().GetValue("HowtoPayLink");
                    var parameters = new NavigationParameters
                    {
                        { "Url", uri }
                    };
                    await NavigationService.NavigateAsync("CustomWebView", parameters, true);
                    return;
                }

                await NavigationService.NavigateAsync("BillPaymentAmountView");
            }
            catch (CustomSAException ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);
            }
        }



        private String _currentAmount;
        /// <summary>
        /// A plain bindable string with change notification. Nothing else in this class derives
        /// from it.
        /// </summary>
        public String CurrentAmount
        {
            get { return _currentAmount; }
            set { SetProperty(ref _currentAmount, value); }
        }

        private String _minimumAmount;
        public String MinimumAmount
        {
            get { return _minimumAmount; }
            set { SetProperty(ref _minimumAmount, value); }
        }

        /// <summary>
        /// Has no backing field, so each of the three part setters raises its change notification.
        /// For example, "Your payment of " + "$120.50" + " is due today" yields "Your payment of
        /// $120.50 is due today". A null part contributes nothing to the concatenation.
        /// </summary>
        public string PaymentDueMessageAnnouncement
        {
            get
            {
                return PaymentDueMessagePart1 + PaymentDueMessageAmount + PaymentDueMessagePart2;
            }
        }

        private string _paymentDueMessagePart1;
        public string PaymentDueMessagePart1
        {
            get { return _paymentDueMessagePart1; }
            set
            {
                // PaymentDueMessageColor and PaymentDueMessageAnnouncement are both derived, so
                // each part setter re-notifies them. This is the only point at which the color
                // binding re-reads the current billing status.
                SetProperty(ref _paymentDueMessagePart1, value);
                RaisePropertyChanged(nameof(PaymentDueMessageColor));
                RaisePropertyChanged(nameof(PaymentDueMessageAnnouncement));
            }
        }

        private string _paymentDueMessageAmount;
        public string PaymentDueMessageAmount
        {
            get { return _paymentDueMessageAmount; }
            set
            {
                SetProperty(ref _paymentDueMessageAmount, value);
                RaisePropertyChanged(nameof(PaymentDueMessageColor));
                RaisePropertyChanged(nameof(PaymentDueMessageAnnouncement));
            }
        }

        private string _paymentDueMessagePart2;
        public string PaymentDueMessagePart2
        {
            get { return _paymentDueMessagePart2; }
            set
            {
                SetProperty(ref _paymentDueMessagePart2, value);
                RaisePropertyChanged(nameof(PaymentDueMessageColor));
                RaisePropertyChanged(nameof(PaymentDueMessageAnnouncement));
            }
        }

        private string _paymentDueCancelMessage;
        public string PaymentDueCancelMessage
        {
            get { return _paymentDueCancelMessage; }
            set
            {
                SetProperty(ref _paymentDueCancelMessage, value);
            }
        }

        private bool _isPolicyCancelled;
        /// <summary>
        /// Every setup method sets this flag together with IsPolicyCancelledMessage. The three
        /// cancelled states set it to true and the active states set it to false.
        /// </summary>
        public bool IsPolicyCancelled
        {
            get { return _isPolicyCancelled; }
            set { SetProperty(ref _isPolicyCancelled, value); }
        }

        private bool _isPolicyCancelledMessage;
        public bool IsPolicyCancelledMessage
        {
            get { return _isPolicyCancelledMessage; }
            set { SetProperty(ref _isPolicyCancelledMessage, value); }
        }

        private bool _displayMakeAPaymentOption;
        public bool DisplayMakeAPaymentOption
        {
            get { return _displayMakeAPaymentOption; }
            set
            {
                SetProperty(ref _displayMakeAPaymentOption, value);
            }
        }

        private bool _displayPaymentMethodsOption;
        public bool DisplayPaymentMethodsOption
        {
            get { return _displayPaymentMethodsOption; }
            set
            {
                SetProperty(ref _displayPaymentMethodsOption, value);
            }
        }

        private bool _displayAutoPayOption;
        public bool DisplayAutoPayOption
        {
            get { return _displayAutoPayOption; }
            set
            {
                SetProperty(ref _displayAutoPayOption, value);
            }
        }

        private bool _displayGetAQuoteView;
        public bool DisplayGetAQuoteView
        {
            get { return _displayGetAQuoteView; }
            set
            {
                SetProperty(ref _displayGetAQuoteView, value);
            }
        }

        private string _lastUpdatedDate;
        /// <summary>
        /// Filled from BillingDetail.ViewStoreRefreshDate on each widget load, and shown exactly as
        /// the service returns it.
        /// </summary>
        public string LastUpdatedDate {
            get
            {
                return _lastUpdatedDate;
            }
            set
            {
                SetProperty(ref _lastUpdatedDate, value);
            }
        }


        /// <summary>
        /// Derived rather than stored. A null summary and every status other than UpToDate share
        /// the default color, and only UpToDate gets the distinct one. It refreshes only when a
        /// message part changes, and those changes always happen after policyBillingDetails is
        /// assigned.
        /// </summary>
        public Color PaymentDueMessageColor
        {
            get
            {
                if (policyBillingDetails == null)
                {
                    return Color.FromHex("#333333");
                }

                if (policyBillingDetails.PolicyBillingStatus == PolicyBillingStatus.UpToDate)
                {
                    return Color.FromHex("#17846F");
                }

                return Color.FromHex("#333333");
            }
        }

        /// <summary>
        /// Needs only connectivity. It does not depend on billing data having loaded.
        /// </summary>
        private async Task ViewPaymentHistory()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            Analytics.TrackButtonTap("pay_hist", "home");

            await NavigationService.NavigateAsync("PaymentHistoryView");
        }

        /// <summary>
        /// Unlike GoToMakePaymentView, this method checks billing detail before connectivity.
        /// Unexpected exceptions are only reported, not shown to the user. The screen name passed
        /// along matches the Title set in the constructor.
        /// </summary>
        private async Task GoToPaymentMethodsScreen()
        {
            try
            {
                if (policyBillingDetails?.BillingDetail == null)
                {
                    throw new CustomSAException("There is some error fetching billing detail, Please try again.");
                }

                if (CheckAndAlertIfNoInternetConnection())
                {
                    return;
                }

                Analytics.TrackButtonTap("pay_methods", "home");


                NavigationParameters param = new NavigationParameters { { "NavigationScreenName", "BillingPaymentsView" } };
                await NavigationService.NavigateAsync("PaymentMethodsView", param);
            }
            catch (CustomSAException ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);

            }

            catch(Exception ex)
            {
                Analytics.ReportException(ex);
            }
        }

        /// <summary>
        /// When offline it only clears the busy flag, leaving whatever the screen last displayed.
        /// Every failure, including cancellation of the token, is reported to analytics and
        /// swallowed. The finally block guarantees IsBusy is cleared on every path.
        /// </summary>
        private async Task LoadPolicyBillingData()
        {
            if (IsOffline)
            {
                IsBusy = false;
                return;
            }

            try
            {
                IsBusy = true;           
                // The field is assigned before rendering because the setup methods read
                // policyBillingDetails directly rather than the argument passed to
                // LoadDashboardWidget.
                policyBillingDetails = await _billingPaymentService.GetPolicyBillingDetailsAsync(_cancellationTokenSource.Token);

                LoadDashboardWidget(policyBillingDetails);
            }
            catch (Exception e)
            {
                Analytics.ReportException(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false only for the one source system that uses the contact dialog. Every other
        /// source system shows the payment methods option.
        /// </summary>
        private bool ShowPaymentMethodOptions(BillingHomeModel billingModel)
        {
            bool showPaymentMethodOptions= true;
            if(billingModel.PolicySourceSystem.Equals("PolicyOne"))
            {
                showPaymentMethodOptions = false;
            }

            return showPaymentMethodOptions;
        }

        /// <summary>
        /// First resets all flags to their defaults, so a status from an earlier load cannot leave
        /// buttons hidden, then applies the overrides for the current status. For Unknown, or any
        /// status not listed, only the reset flags change and the message parts from the previous
        /// load stay as they were.
        /// </summary>
        private  void LoadDashboardWidget(BillingHomeModel billingModel)
        {
            DisplayMakeAPaymentOption = true;
            
            DisplayPaymentMethodsOption = ShowPaymentMethodOptions(billingModel);

            DisplayAutoPayOption = true;
            DisplayGetAQuoteView = false;
            // Reads the field rather than billingModel. Both callers pass the field itself, so the
            // two are the same object here.
            LastUpdatedDate =  policyBillingDetails.BillingDetail.ViewStoreRefreshDate;
            switch (billingModel.PolicyBillingStatus)
            {
                case PolicyBillingStatus.UpToDate:
                {
                    SetupUIWidgetForUptoDateState();
                    break;
                }
                // A payment is already processing, so only the option to start another payment is
                // hidden.
                case PolicyBillingStatus.PaymentInProgress:
                {
                    DisplayMakeAPaymentOption = false;
                    SetupUIWidgetForPaymentInProgressState(billingModel.BillingDetail.PaymentProcessingAmount);
                    break;
                }
                case PolicyBillingStatus.DaysLeftBeforeDueDate:
                {
                    SetupUIWidgetForDaysBeforeDueDateState
                    (
                        billingModel.BillingDetail.IsAutoPayEnabled,
                        billingModel.BillingDetail.DaysLeftBeforeDueDate
                    );

                    break;
                }
                case PolicyBillingStatus.TodayIsDueDate:
                {
                    SetupUIWidgetForDueDateTodayState();
                    break;
                }
                case PolicyBillingStatus.DaysPassesAfterDueDate:
                {
                    SetupUIWidgetForDaysPassedAfterDueDateState
                    (
                        billingModel.BillingDetail.DaysRemainingInPolicyCancallation
                    );

                    break;
                }
                // Make a payment stays visible from the reset above, because paying reinstates the
                // policy. Only autopay is hidden.
                case PolicyBillingStatus.PolicyIsCancalledButReInstatable:
                {   
                    DisplayAutoPayOption = false;                    
                    SetupUIWidgetForPolicyCancalledButReinstatableState();
                    break;
                }
                // This status and the one with a pending due amount get identical handling:
                // payment and autopay hidden, the quote view shown, and the same message.
                case PolicyBillingStatus.PolicyIsCancalledAndNotReInstatable:
                {
                    DisplayMakeAPaymentOption = false;
                    DisplayAutoPayOption = false;
                    DisplayGetAQuoteView = true;
                    SetupUIWidgetForPolicyCancaledAndNotReinstatable();
                    break;
                }
                case PolicyBillingStatus.PolicyIsCancalledAndNotReInstatableWithPendingDueAmount:
                {
                    DisplayMakeAPaymentOption = false;
                    DisplayAutoPayOption = false;
                    DisplayGetAQuoteView = true;
                    SetupUIWidgetForPolicyCancaledAndNotReinstatable();
                    break;
                }
                case PolicyBillingStatus.Unknown:
                {
                    // The model's ToString output goes into the report's properties so the
                    // unrecognised status can be diagnosed from analytics.
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("error", billingModel.ToString());
                    Analytics.ReportException(new Exception("Unknown Policy Billing Status"), true, properties);
                    break;
                }
            }
        }

        private void SetupUIWidgetForPolicyCancaledAndNotReinstatableWithDueAmount()
        {
            IsPolicyCancelled = true;
            PaymentDueMessagePart1 = string.Format("Your policy was cancelled on {0} and can not be reinstated.", policyBillingDetails.CancelledDate.DateTime.Date.ToString("MM/dd/yy"));
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            PaymentDueCancelMessage = String.Empty;
            IsPolicyCancelledMessage = true;
        }

        /// <summary>
        /// The date uses the custom format month/day/two-digit year. The "/" in it is replaced by
        /// the current culture's date separator. PaymentDueCancelMessage is not cleared here; it is
        /// hidden by setting IsPolicyCancelledMessage to false.
        /// </summary>
        private void SetupUIWidgetForPolicyCancaledAndNotReinstatable()
        {
            IsPolicyCancelled = true;
            PaymentDueMessagePart1 = string.Format("Your policy was cancelled on {0} and can not be reinstated.", policyBillingDetails.CancelledDate.DateTime.Date.ToString("MM/dd/yy"));
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            IsPolicyCancelledMessage = false;
        }

        /// <summary>
        /// Sets the cancellation message urging payment and turns on its flag, so the reinstatement
        /// prompt accompanies the cancelled date.
        /// </summary>
        private void SetupUIWidgetForPolicyCancalledButReinstatableState()
        {
            IsPolicyCancelled = true;
            PaymentDueMessagePart1 = $"Your policy was cancelled on {policyBillingDetails.CancelledDate.DateTime.Date.ToString("MM/dd/yy")}.";
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            PaymentDueCancelMessage = $"Make a payment immediately to reinstate your policy.";
            IsPolicyCancelledMessage = true;
        }

        /// <summary>
        /// Pluralises only when the count is greater than 1. For example, 3 gives "Pay to avoid
        /// cancellation in 3 days", while 1, 0 or a negative count gives "day". CalculatedDueAmount
        /// is appended after "$" without formatting.
        /// </summary>
        private void SetupUIWidgetForDaysPassedAfterDueDateState(int daysRemainingInPolicyCancallation)
        {
            PaymentDueMessagePart1 = $"Your payment of ";
            PaymentDueMessageAmount = "$" + policyBillingDetails.BillingDetail.CalculatedDueAmount;
            PaymentDueMessagePart2 = $" was due on {policyBillingDetails.BillingDetail.DueDate.DateTime.Date.ToString("MM/dd/yy")}";
            PaymentDueCancelMessage = $"Pay to avoid cancellation in {daysRemainingInPolicyCancallation} {(daysRemainingInPolicyCancallation > 1 ? "days" : "day")}";
            IsPolicyCancelledMessage = true;
            IsPolicyCancelled = false;
        }

        /// <summary>
        /// Message for the due date itself. No cancellation warning appears because the payment is
        /// not yet late.
        /// </summary>
        private void SetupUIWidgetForDueDateTodayState()
        {
            PaymentDueMessagePart1 = $"Your payment of ";
            PaymentDueMessageAmount = "$" + policyBillingDetails.BillingDetail.CalculatedDueAmount;
            PaymentDueMessagePart2 = $" is due today";
            IsPolicyCancelledMessage = false;
            IsPolicyCancelled = false;
        }
        
        /// <summary>
        /// The amount is the same in both branches. With autopay and 1 day left the text reads "
        /// will process automatically in 1 day.", otherwise " is due in 1 day".
        /// </summary>
        private void SetupUIWidgetForDaysBeforeDueDateState(bool isAutoPayEnabled, int daysLeftBeforeDueDate)
        {
            if (isAutoPayEnabled)
            {
                PaymentDueMessagePart1 = $"Your payment of ";
                PaymentDueMessageAmount = "$" + policyBillingDetails.BillingDetail.CalculatedDueAmount;
                PaymentDueMessagePart2 = $" will process automatically in {daysLeftBeforeDueDate} {(daysLeftBeforeDueDate > 1 ? "days" : "day")}.";
            }
            else
            {
                PaymentDueMessagePart1 = $"Your payment of ";
                PaymentDueMessageAmount = "$" + policyBillingDetails.BillingDetail.CalculatedDueAmount;
                PaymentDueMessagePart2 = $" is due in {daysLeftBeforeDueDate} {(daysLeftBeforeDueDate > 1 ? "days" : "day")}";
            }
            IsPolicyCancelledMessage = false;
            IsPolicyCancelled = false;
        }

        /// <summary>
        /// Parses the amount with the invariant culture, so "12.5" becomes 12.5 and is shown as
        /// "$12.50". The "0.00" format uses the current culture's decimal separator. A null string
        /// converts to 0, giving "$0.00". Non-numeric text throws FormatException out of
        /// LoadDashboardWidget.
        /// </summary>
        private void SetupUIWidgetForPaymentInProgressState(string processingAmount)
        {
            var amount = Convert.ToDouble(processingAmount, CultureInfo.InvariantCulture);
            PaymentDueMessagePart1 = $"Your payment of ";
            PaymentDueMessageAmount = "$" + amount.ToString("0.00");
            PaymentDueMessagePart2 = $" is processing.";
            IsPolicyCancelledMessage = false;
            IsPolicyCancelled = false;
        }

        /// <summary>
        /// The only state whose color differs, via PaymentDueMessageColor. No amount is shown.
        /// </summary>
        private void SetupUIWidgetForUptoDateState()
        {
            PaymentDueMessagePart1 = $"Your account is up-to-date.";
            PaymentDueMessageAmount = string.Empty;
            PaymentDueMessagePart2 = string.Empty;
            IsPolicyCancelledMessage = false;
            IsPolicyCancelled = false;
        }

        /// <summary>
        /// Recreates the token source if OnDisappearing cleared it and starts the polling manager
        /// without awaiting. If a view-store refresh is running, it subscribes to the three
        /// completion events and stays busy until one of them fires; otherwise it loads
        /// immediately.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Analytics.TrackButtonTap("Home_Billing", "Home");

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            Utils.SafeFireAndForget(_pollingManager.Start());

            if (_viewStoreRefreshManager.ViewStoreRefreshInProgress)
            {
                _viewStoreRefreshManager.ViewStoreRefreshCompletedWithSuccess += _viewStoreRefreshManager_ViewStoreRefreshCompletedWithSuccess;
                _viewStoreRefreshManager.ViewStoreRefreshCompletedWithError += ViewStoreRefreshManager_ViewStoreRefreshCompletedWithError;
                _viewStoreRefreshManager.ViewStoreRefreshTimeout += ViewStoreRefreshManager_ViewStoreRefreshTimeout;
                IsBusy = true;
            }
            else
            {
                Utils.SafeFireAndForget(LoadPolicyBillingData());
            }
        }

        /// <summary>
        /// Fresh data is now in the view store, so reload. These handlers stay subscribed until
        /// OnDisappearing, so later completions while the page is visible also reload it.
        /// </summary>
        private void _viewStoreRefreshManager_ViewStoreRefreshCompletedWithSuccess()
        {
            Utils.SafeFireAndForget(LoadPolicyBillingData());
        }

        private void ViewStoreRefreshManager_ViewStoreRefreshTimeout()
        {
            // ex: this scenario - the refresh is REALLY long, or the Polling screen is stuck at "receiving results" for too long (backend issue unrelated to the refresh?), the refresh
            // might legitimately eventually return... but the user might not get a chance to see the results... the next best thing is to reload data
            // from the database no matter what's happening (there is obviously a chance some stale data does get displayed but more up to date than whatever is displayed)
            Utils.SafeFireAndForget(LoadPolicyBillingData());
        }

        private void ViewStoreRefreshManager_ViewStoreRefreshCompletedWithError(string error)
        {
            // ex: this scenario - the refresh returned an error code, manager failed to load the data from view store, polling manager failed to load the data from backend api
            // best thing we can do here is to load stale data from DB
            // the most frequent occurrence of an error here is most likely going to be timeout
            Logger.Log($"Error in ViewStore Refresh: {error}");
            Utils.SafeFireAndForget(LoadPolicyBillingData());
        }

        /// <summary>
        /// Clears the token source so the next OnAppearing creates a new one. Removing event
        /// handlers that were never added has no effect, so these lines are harmless when no
        /// refresh was in progress.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _cancellationTokenSource = null;
            _viewStoreRefreshManager.ViewStoreRefreshCompletedWithSuccess -= _viewStoreRefreshManager_ViewStoreRefreshCompletedWithSuccess;
            _viewStoreRefreshManager.ViewStoreRefreshCompletedWithError -= ViewStoreRefreshManager_ViewStoreRefreshCompletedWithError;
            _viewStoreRefreshManager.ViewStoreRefreshTimeout -= ViewStoreRefreshManager_ViewStoreRefreshTimeout;
        }

        /// <summary>
        /// Reloads after the base handling whatever the error value is, so the widget reflects the
        /// latest processing state.
        /// </summary>
        protected override void PaymentProccesingEvent(string error)
        {
            base.PaymentProccesingEvent(error);

                Utils.SafeFireAndForget(LoadPolicyBillingData());
        }
        /// <summary>
        /// The local variable shadows the field, hence the this. qualifier. A non-null result is
        /// stored in the session store's UserProfile and in the field, then rendered; a null result
        /// leaves everything unchanged.
        /// </summary>
        protected override void TryUpdatedResponse(IResponseModel obj)
        {
            base.TryUpdatedResponse(obj);

            var policyBillingDetails = (obj as SAResponseModel<BillingHomeModel>).Result;

            if (policyBillingDetails != null)
            {
                _sessionStore.UserProfile = policyBillingDetails;
                this.policyBillingDetails = policyBillingDetails;
                LoadDashboardWidget(this.policyBillingDetails);
            }
        }
        /// <summary>
        /// Applies only when the QA settings flag in the local cache is true. It then overwrites
        /// the given model's status, dates, amounts and payment flags in place with the cached QA
        /// values.
        /// </summary>
        private void OverrideQASettingValueIfEnabled(BillingHomeModel homeModel)
        {
            if (!_localCache.Get<Boolean>(QASettingScreenViewModel.QASettingEnabledKey))
            {
                return;
            }
            QASettingModel settingModel = _localCache.Get<QASettingModel>(QASettingScreenViewModel.QASettingDataKey);

            homeModel.PolicyStatus = settingModel.PolicyStatus;
            homeModel.BillingDetail.DueDate = settingModel.DueDate;
            homeModel.BillingDetail.IsAutoPayEnabled = settingModel.IsAutoPayEnabled;
            homeModel.BillingDetail.SystemDate = settingModel.SystemDate;
            homeModel.PolicyStatus = settingModel.PolicyStatus;
            homeModel.BillingDetail.IsReinstated = settingModel.IsReinstated;
            homeModel.BillingDetail.CancelledDate = settingModel.CancelledDate;
            homeModel.BillingDetail.PaymentStatus = settingModel.PaymentStatus;
            homeModel.IsCancelled = settingModel.IsCancalled;
            homeModel.CancelledDate = settingModel.CancelledDate;
            homeModel.BillingDetail.DueAmount = settingModel.DueAmount;
            homeModel.BillingDetail.IsNoCc = settingModel.IsNoCC;
            homeModel.BillingDetail.IsNoCardAccount = settingModel.IsNoCheck;

        }
    }
}
