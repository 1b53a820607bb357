/*
 * Drives a screen that confirms and submits a payment from a checking account, then shows its
 * outcome on the same page. OnNavigatedTo reads the chosen account, amount and source screen from
 * the navigation parameters, and LoadNavigateionData then fills in policy data from the session
 * store and the initial texts. ConfirmPayment switches to a processing layout and starts the
 * payment through IPaymentManager. The outcome arrives later through the manager's success, error
 * and timeout events. Handlers for those events are attached in OnAppearing and detached in
 * OnDisappearing, and each one rewrites the bound properties and swaps the target of
 * ConfirmPaymentCommand.
 */
using System;
using System.Threading.Tasks;
using MvvmHelpers;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    public class ConfirmPaymentViaCheckingAccountViewModel : BaseViewModel
    {
        private readonly IPhoneDialer _phoneDialer;
        private readonly ISessionStore _sessionStore;
        private readonly IPaymentManager _paymentManager;
        /// <summary>
        /// Backing field for the main button's command. It is replaced rather than changed, so the
        /// same button first submits the payment, then returns to root on success or goes back one
        /// page on error; SetProperty notifies the view of each swap.
        /// </summary>
        private CustomCommand _confirmPaymentCommand;
        public CustomCommand ConfirmPaymentCommand
        {
            get
            {
                return _confirmPaymentCommand;
            }

            set
            {
                SetProperty(ref _confirmPaymentCommand, value);
            }
        }

        /// <summary>
        /// Takes the number to dial as its command parameter from the view.
        /// </summary>
        public DelegateCommand<string> OpenDialerCommand { get; private set; }
        /// <summary>
        /// Handed to the timeout dialog as its okAction. It is built once in the constructor, so
        /// the dialog always resumes polling before leaving.
        /// </summary>
        private readonly Action _timeoutAction;
        private Action _CancelAction;
        /// <summary>
        /// Defaults to one back step; ShowCancelPopup passes it as the dialog's cancelAction.
        /// </summary>
        private Action _okAction;

        private string _totalPaymentAmountText;
        private string _contactNumber;
        private string _name;
        private string _navigationFromScreen;
        private string _paymentButtonText;
        private string _policyNumber;
        private string _confirPaymentHeaderText;
        private string _successMessage;
        private string _errorMessage;
        /// <summary>
        /// Starts true, so the back button shows until a payment succeeds.
        /// </summary>
        private bool _isHasbackButton = true;
        private bool _isEditModeDisabled = true;
        private bool _isPolicyVisible = true;
        /// <summary>
        /// The error panel stays hidden until the error handler sets this.
        /// </summary>
        private bool _isErrorVisible;
        private bool _isReferenceNumberVisible;
        private string _paymentReferenceNumber;
        private bool _isMessageNoteVisible = true;
        private bool _isProcessingFeeMessageNoteVisible = true;
        /// <summary>
        /// The main layout and the processing layout are shown alternately: ConfirmPayment flips
        /// them to processing, and the outcome handlers flip them back.
        /// </summary>
        private bool _isMainLayoutVisible = true;
        private bool _isProcessLayoutVisible;
        private bool _isProcessingMessageVisible;
        /// <summary>
        /// Holds the amount as a plain numeric string, which ConfirmPayment passes to double.Parse;
        /// its setter also derives PaymentAmountInDoller.
        /// </summary>
        private string _paymentAmount;
        private string _paymentAmountInDoller;
        private string _processingMessage;
        private string _paymentMappingId;
        private string _policySummaryId;
        private string _cardType;
        private ImageSource _cardIcon;
        private ImageSource _processingImage;
        private string _bankNumber;

        public ConfirmPaymentViaCheckingAccountViewModel(INavigationService navigationService,
                                      IDialogService dialogService, ILogger logger, IPaymentManager paymentManager, ISessionStore sessionStore, IPhoneDialer phoneDialer) : base(navigationService, dialogService, logger)
        {
            Title = "ConfirmPayment Via Checking Account View";
            _paymentManager = paymentManager;
            _sessionStore = sessionStore;
            _phoneDialer = phoneDialer;

            // The first target of the main button; the outcome handlers replace it.
            ConfirmPaymentCommand = new CustomCommand(async () => await ConfirmPayment());
            _timeoutAction = async () => await NavigatetoHome();
            // Assigned through the property so a change notification is raised.
            OkAction = async () => await GoBackToPreviousScreen();
            OpenDialerCommand = new DelegateCommand<string>((string DialNumber) =>
            {
                OpenDialer(DialNumber);
            });

            // The processing-fee note shows only when the profile's IsCaUser is set; with no
            // session store the ?? gives false and the note stays hidden.
            IsProcessingFeeMessageNoteVisible = _sessionStore?.UserProfile.IsCaUser ?? false;

        }
        /// <summary>
        /// The tap is tracked before dialing. Every exception, whether a blank number, a device
        /// without a dialer or any other failure, is reported to analytics and swallowed, so a
        /// failed dial leaves the screen unchanged.
        /// </summary>
        private void OpenDialer(string dialNumber)
        {
            Analytics.TrackButtonTap("Dialog Contact Button");
            try
            {
                _phoneDialer.Open(dialNumber);
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
                Analytics.ReportException(anEx);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Phone Dialer is not supported on this device.
                Analytics.ReportException(fnsEx);
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                Analytics.ReportException(ex);
            }
        }
        /// <summary>
        /// Clears the pause that ShowTimeoutPopup sets, so payment polling resumes, and only then
        /// pops to the root page.
        /// </summary>
        private async Task NavigatetoHome()
        {
            _paymentManager.PausePaymentPolling = false;
            await NavigationService.GoBackToRootAsync();
        }

        private async Task GoBackToPreviousScreen()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Runs at the end of OnNavigatedTo. It copies the policy number and summary id from the
        /// session profile, because ConfirmPayment sends both with the payment, and sets the
        /// header, button and processing texts to their confirm-state values.
        /// </summary>
        private void LoadNavigateionData()
        {
            PolicyNumber = _sessionStore.UserProfile.PolicyNumber.ToString();
            PolicySummaryId = _sessionStore.UserProfile.PolicySummaryId.ToString();
            ConfirPaymentHeaderText = AppResources.Confirm_Payment;
            PaymentButtonText = AppResources.Confirm_Payment;
            ProcessingMessage = AppResources.PaymentProcessingMessage;
            TotalPaymentAmountText = AppResources.Payment_Amount_Total;

        }
        /// <summary>
        /// Subscribes on each appearance. It is paired with the matching unsubscribes in
        /// OnDisappearing, so repeated appearances do not stack duplicate handlers and a hidden
        /// page ignores payment results.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            _paymentManager.PaymentProcessCompletedWithSuccess += PaymentManager_PaymentProcessCompletedWithSuccess;
            _paymentManager.PaymentProcessCompletedWithError += PaymentManager_PaymentProcessCompletedWithError;
            _paymentManager.PaymentProcessTimeout += PaymentManager_PaymentProcessTimeout;

        }
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _paymentManager.PaymentProcessCompletedWithSuccess -= PaymentManager_PaymentProcessCompletedWithSuccess;
            _paymentManager.PaymentProcessCompletedWithError -= PaymentManager_PaymentProcessCompletedWithError;
            _paymentManager.PaymentProcessTimeout -= PaymentManager_PaymentProcessTimeout;
        }
        /// <summary>
        /// Success path. It starts a background refresh of the view store without awaiting it,
        /// shows the reference number, hides the back button and notes, and points the button at
        /// the root page. The processing layout, now with the check icon and "Success!", stays up
        /// for two seconds before the main layout returns.
        /// </summary>
        private void PaymentManager_PaymentProcessCompletedWithSuccess(string confirmationNumber)
        {

            // The refresh manager is not injected, so it is resolved from the Prism application
            // container at the moment the handler runs.
            Utils.SafeFireAndForget(((PrismApplicationBase)Application.Current).Container.Resolve<IViewStoreRefreshManager>().InitiateViewStoreAsync(), null, false);
            IsEditModeDisabled = false;
            ConfirPaymentHeaderText = "Payment Complete";
            PaymentButtonText = "Return to Home";
            ProcessingImage = ImageSource.FromFile("icon_check");
            SuccessMessage = "Success!";
            IsProcessingMessageVisible = false;
            // Calls NavigateToHome, which pops to the root page without touching
            // PausePaymentPolling.
            ConfirmPaymentCommand = new CustomCommand(async () => await NavigateToHome());
            IsHasbackButton = false;
            IsReferenceNumberVisible = true;
            IsMessageNoteVisible = false;
            IsProcessingFeeMessageNoteVisible = false;
            PaymentReferenceNumber = confirmationNumber;
            // The two-second delay runs on a pool thread. The visibility changes are marshalled
            // back through IMainThread so the bindings update on the UI thread.
            _ = Task.Run(async () =>
              {
                  await Task.Delay(2000);
                  ((PrismApplicationBase)Application.Current).Container.Resolve<IMainThread>().BeginInvokeOnMainThread(() =>
                  {
                      IsMainLayoutVisible = true;
                      IsProcessLayoutVisible = false;
                  });
              });
        }
        /// <summary>
        /// Error path. The layouts switch back at once, with no delay. The message depends on
        /// whether the error text contains "Declined", ignoring case: "Card DECLINED" gives the
        /// verify-and-retry message, and any other text gives the generic call message. The contact
        /// number is set separately, and the view shows it after the message.
        /// </summary>
        private void PaymentManager_PaymentProcessCompletedWithError(string error)
        {
            IsEditModeDisabled = false;
            PaymentButtonText = "Return to Payment Methods";
            IsMainLayoutVisible = true;
            IsProcessLayoutVisible = false;
            IsErrorVisible = true;
            TotalPaymentAmountText = "Custom Payment Amount Total";
            if (error.Contains("Declined", StringComparison.OrdinalIgnoreCase))
            {
                ErrorMessage = "Your payment was unsuccessful. Please verify the payment information and try again or call ";
            }
            else
            {
                ErrorMessage = "Your transaction was unsuccessful.\r\n Please call  ";
            }
            // The ContactNumber setter also raises a change for ErrorMessage, so both refresh
            // together in the view.
            ContactNumber = AppResources.Phone_Number_Value;
            // After this the button goes back one page to payment methods. A PaymentFailureEvent
            // is then published with IsErrorVisible, which is true at this point, for any other
            // subscribers.
            ConfirmPaymentCommand = new CustomCommand(async () => await NavigatetoPaymentmethods());
            ((PrismApplicationBase)Application.Current).Container.Resolve<IEventAggregator>()
                                               .GetEvent<PaymentFailureEvent>()
                                               .Publish(IsErrorVisible);
        }
        /// <summary>
        /// Logs the delay with no exception attached, then hands over to the dialog.
        /// </summary>
        private void PaymentManager_PaymentProcessTimeout()
        {
            Logger.Log("It is taking too long to complete the payment processing", null);

            ShowTimeoutPopup();
        }
        /// <summary>
        /// Pauses polling while the dialog is open. The dialog view reads the title, message,
        /// okButton and okAction keys, and its OK button runs _timeoutAction, which resumes polling
        /// and returns to the root page.
        /// </summary>
        private void ShowTimeoutPopup()
        {
            _paymentManager.PausePaymentPolling = true;
            var popupParameter = new DialogParameters();
            popupParameter.Add("title", "Payment Processing.");
            popupParameter.Add("message", "It's taking longer than usual to process your payment. If you do not receive a payment confirmation email within the next 24 hours, please call 1-800-555-0199");
            popupParameter.Add("okButton", "Return To Home Screen");
            popupParameter.Add("okAction", _timeoutAction);

            DialogService.ShowDialog("DialogWithOneButtonView", popupParameter);
        }
        /// <summary>
        /// Returns at once when the base check reports no connection, leaving the layout untouched.
        /// Otherwise it shows the processing layout before starting the payment, because the result
        /// comes back later through the manager's events, not from this call.
        /// </summary>
        private async Task ConfirmPayment()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
            try
            {
                IsMainLayoutVisible = false;
                IsProcessLayoutVisible = true;
                IsProcessingMessageVisible = true;
                SuccessMessage = "Processing...";
                ProcessingImage = ImageSource.FromFile("icon_clock");

               // A PaymentAmount that double.Parse rejects, such as null or non-numeric text,
               // throws here; the catch below shows an alert and reports the exception.
               _paymentManager.InitiatePaymentAsync(PolicySummaryId, PaymentMappingId, double.Parse(PaymentAmount), PolicyNumber);

            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);
            }
        }
        /// <summary>
        /// Logs only non-empty error text; null or empty input is ignored.
        /// </summary>
        protected override void PaymentProccesingEvent(string paymentErrror)
        {
            if (!String.IsNullOrEmpty(paymentErrror))
            {
                Logger.Log($"Payment Error: {paymentErrror}", null);
            }
        }
        /// <summary>
        /// Each parameter is optional; a missing key leaves the current value. A null parameters
        /// object skips every read, but LoadNavigateionData still runs.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters != null && parameters.ContainsKey("PaymentMappingId"))
            {
                PaymentMappingId = parameters["PaymentMappingId"].ToString();
            }

            if (parameters != null && parameters.ContainsKey("Number"))
            {
                BankNumber = parameters["Number"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("Name"))
            {
                Name = parameters["Name"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("SelectedAmount"))
            {
                PaymentAmount = parameters["SelectedAmount"].ToString();
                // Removes "$" so the stored amount is a plain number for ConfirmPayment's
                // double.Parse.
                PaymentAmount = PaymentAmount.Replace("$", "");
            }
            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                NavigationFromScreen = parameters["NavigationScreenName"].ToString();
            }
            LoadNavigateionData();
        }
        /// <summary>
        /// Passed to the cancel dialog as its okAction.
        /// </summary>
        public Action CancelAction
        {
            get
            {
                return _CancelAction;
            }

            set
            {
                SetProperty(ref _CancelAction, value);
            }
        }
        public Action OkAction
        {
            get
            {
                return _okAction;
            }

            set
            {
                SetProperty(ref _okAction, value);
            }
        }
        /// <summary>
        /// The two actions cross over: the dialog's cancel button, labelled "Ok", runs OkAction
        /// (one step back), and its ok button, labelled with the Policy_Cancel resource, runs
        /// CancelAction.
        /// </summary>
        private void ShowCancelPopup()
        {
            var popupParameter = new DialogParameters();
            popupParameter.Add("title", AppResources.Are_you_sure);
            popupParameter.Add("message", "Are you sure you want to cancel the payment?");
            popupParameter.Add("cancelButton", "Ok");
            popupParameter.Add("okButton", AppResources.Policy_Cancel);
            popupParameter.Add("cancelAction", OkAction);
            popupParameter.Add("okAction", CancelAction);

            DialogService.ShowDialog("DialogView", popupParameter);
        }
        /// <summary>
        /// The confirmation dialog appears only when NavigationFromScreen exactly matches "Add New
        /// Checking Card View", compared case-sensitively. From any other screen, back pops one
        /// page directly.
        /// </summary>
        protected override async Task OnBackPressed()
        {
            if (NavigationFromScreen.Equals("Add New Checking Card View"))
            {
                ShowCancelPopup();
            }
            else
            {
                await NavigationService.GoBackAsync();
            }
        }
        /// <summary>
        /// The success button's target; unlike NavigatetoHome, it leaves PausePaymentPolling as it
        /// is.
        /// </summary>
        private async Task NavigateToHome()
        {
            await NavigationService.GoBackToRootAsync();
        }
        /// <summary>
        /// The error button's target; a single back step returns to the payment-method list.
        /// </summary>
        private async Task NavigatetoPaymentmethods()
        {
            await NavigationService.GoBackAsync();
        }
        public string TotalPaymentAmountText
        {
            get { return _totalPaymentAmountText; }
            set
            {
                SetProperty(ref _totalPaymentAmountText, value);
            }
        }
        /// <summary>
        /// Setting this also notifies listeners of ErrorMessage, because the view shows the two
        /// together.
        /// </summary>
        public string ContactNumber
        {
            get { return _contactNumber; }
            set
            {
                SetProperty(ref _contactNumber, value);
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        /// <summary>
        /// Read by OnBackPressed to decide whether leaving needs confirmation.
        /// </summary>
        public string NavigationFromScreen
        {
            get { return _navigationFromScreen; }
            set
            {
                SetProperty(ref _navigationFromScreen, value);
            }
        }
        public string PaymentButtonText
        {
            get { return _paymentButtonText; }
            set
            {
                SetProperty(ref _paymentButtonText, value);
            }
        }
        public string PolicyNumber
        {
            get { return _policyNumber; }
            set
            {
                SetProperty(ref _policyNumber, value);
            }
        }
        public string ConfirPaymentHeaderText
        {
            get { return _confirPaymentHeaderText; }
            set
            {
                SetProperty(ref _confirPaymentHeaderText, value);
            }
        }
        public string SuccessMessage
        {
            get { return _successMessage; }
            set
            {
                SetProperty(ref _successMessage, value);
            }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }
        /// <summary>
        /// Cleared only on success, once there is nothing to go back to.
        /// </summary>
        public bool IsHasbackButton
        {
            get { return _isHasbackButton; }
            set
            {
                SetProperty(ref _isHasbackButton, value);
            }
        }
        /// <summary>
        /// Starts true and is cleared by both the success and the error handler.
        /// </summary>
        public bool IsEditModeDisabled
        {
            get { return _isEditModeDisabled; }
            set
            {
                SetProperty(ref _isEditModeDisabled, value);
            }
        }
        public bool IsPolicyVisible
        {
            get { return _isPolicyVisible; }
            set
            {
                SetProperty(ref _isPolicyVisible, value);
            }
        }
        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            set
            {
                SetProperty(ref _isErrorVisible, value);
            }
        }
        public bool IsReferenceNumberVisible
        {
            get { return _isReferenceNumberVisible; }
            set
            {
                SetProperty(ref _isReferenceNumberVisible, value);
            }
        }
        public bool IsMessageNoteVisible
        {
            get { return _isMessageNoteVisible; }
            set
            {
                SetProperty(ref _isMessageNoteVisible, value);
            }
        }
        public bool IsProcessingFeeMessageNoteVisible
        {
            get { return _isProcessingFeeMessageNoteVisible; }
            set
            {
                SetProperty(ref _isProcessingFeeMessageNoteVisible, value);
            }
        }
        /// <summary>
        /// Set from the confirmation number passed to the success handler.
        /// </summary>
        public string PaymentReferenceNumber
        {
            get { return _paymentReferenceNumber; }
            set
            {
                SetProperty(ref _paymentReferenceNumber, value);
            }
        }
        /// <summary>
        /// Hidden while a payment is processing; on success it returns after the two-second delay,
        /// on error it returns at once.
        /// </summary>
        public bool IsMainLayoutVisible
        {
            get { return _isMainLayoutVisible; }
            set
            {
                SetProperty(ref _isMainLayoutVisible, value);
            }
        }
        /// <summary>
        /// Always the opposite of IsMainLayoutVisible in the code here.
        /// </summary>
        public bool IsProcessLayoutVisible
        {
            get { return _isProcessLayoutVisible; }
            set
            {
                SetProperty(ref _isProcessLayoutVisible, value);
            }
        }
        /// <summary>
        /// True only during processing; the success handler clears it, and the error handler hides
        /// the whole processing layout instead.
        /// </summary>
        public bool IsProcessingMessageVisible
        {
            get { return _isProcessingMessageVisible; }
            set
            {
                SetProperty(ref _isProcessingMessageVisible, value);
            }
        }
        public string PaymentAmount
        {
            get { return _paymentAmount; }
            set
            {
                SetProperty(ref _paymentAmount, value);
                var amount = Convert.ToDouble(_paymentAmount);
                PaymentAmountInDoller = "$" + amount.ToString("0.00");
            }
        }
        /// <summary>
        /// Written only by the PaymentAmount setter in this code; it holds the display form of the
        /// amount.
        /// </summary>
        public string PaymentAmountInDoller
        {
            get { return _paymentAmountInDoller; }
            set
            {
                SetProperty(ref _paymentAmountInDoller, value);
            }
        }
        public string ProcessingMessage
        {
            get { return _processingMessage; }
            set
            {
                SetProperty(ref _processingMessage, value);
            }
        }
        public string PaymentMappingId
        {
            get { return _paymentMappingId; }
            set
            {
                SetProperty(ref _paymentMappingId, value);
            }
        }
        public string PolicySummaryId
        {
            get { return _policySummaryId; }
            set
            {
                SetProperty(ref _policySummaryId, value);
            }
        }
        public string CardType
        {
            get { return _cardType; }
            set
            {
                SetProperty(ref _cardType, value);
            }
        }
        public ImageSource CardIcon
        {
            get { return _cardIcon; }
            set
            {
                SetProperty(ref _cardIcon, value);
            }
        }
        /// <summary>
        /// Shows the clock icon while the payment processes and the check icon after success.
        /// </summary>
        public ImageSource ProcessingImage
        {
            get { return _processingImage; }
            set
            {
                SetProperty(ref _processingImage, value);
            }
        }
        /// <summary>
        /// Filled from the "Number" navigation parameter.
        /// </summary>
        public string BankNumber
        {
            get { return _bankNumber; }
            set
            {
                SetProperty(ref _bankNumber, value);
            }
        }
    }
}
