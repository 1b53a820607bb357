/*
 * Drives the confirm-payment screen: it receives the chosen payment method and amount through
 * navigation parameters, shows the total with a third-party fee notice, and hands the payment to
 * the payment manager when the confirm command runs. The payment manager reports back through
 * three events (success, error and timeout), which this view model subscribes to in OnAppearing
 * and drops in OnDisappearing. Each handler rewrites the bound texts and visibility flags, and the
 * success and error handlers also replace ConfirmPaymentCommand, so the same button moves the user
 * onward. Fee text is built by LoadData, started from the constructor, and rebuilt by the success
 * handler. The payment manager's PausePaymentPolling flag is shared state: the timeout path sets
 * it and NavigatetoHome clears it.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using MvvmHelpers;
    using BaseViewModel = Galbera.ServicingPortal.Mobile.Core.ViewModels.BaseViewModel;

    using Newtonsoft.Json;

    using Polly;

    using Prism.Commands;
    using Prism.Common;
    using Prism.DryIoc;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Navigation;
    using Prism.Services.Dialogs;

    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Core.Events;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
    using Galbera.ServicingPortal.Mobile.Core.Helpers;
    using Galbera.ServicingPortal.Mobile.Core.Models;
    using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
    using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
    using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
    using Galbera.ServicingPortal.Mobile.Core.ViewModels;
    using System.Linq;
    using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;

    using Xamarin.Essentials;
    using Xamarin.Essentials.Interfaces;
    using Xamarin.Forms;

    /// <summary>
    ///     ViewModel for Confirm payment page
    /// </summary>
    public class ConfirmPaymentViewModel : BaseViewModel
    {
        /// <summary>
        ///     The payment manager
        /// </summary>
        private readonly IPaymentManager _paymentManager;

        /// <summary>
        /// Fetches the convenience fee once in LoadData; the success handler reuses the stored
        /// result to build its own note.
        /// </summary>
        private readonly IBillingPaymentService _billingPaymentService;

        /// <summary>
        /// Source of the user's profile: its policy source system selects the fee to fetch, and its
        /// policy number and policy summary id are copied into the values sent with the payment.
        /// </summary>
        private readonly ISessionStore _sessionStore;

        /// <summary>
        ///     The confirm payment command
        /// </summary>
        private CustomCommand _confirmPaymentCommand;

        /// <summary>
        /// The phone dialer interface
        /// </summary>
        private readonly IPhoneDialer _phoneDialer;

        /// <summary>
        /// The convenience fees details
        /// </summary>
        private BillingConvenienceFeesModel _convenienceFeesDetails;

        /// <summary>
        /// The policy billing details
        /// </summary>
        private BillingHomeModel policyBillingDetails;

        /// <summary>
        /// The cancel token source
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The card margin place holder
        /// </summary>
        private Thickness _cardMrginPlaceHolder;

        /// <summary>
        /// The card margin label
        /// </summary>
        private Thickness _cardMrginLabel;

        /// <summary>
        /// Set once in the constructor and passed to the timeout dialog; it resumes payment polling
        /// and returns to the root page through NavigatetoHome.
        /// </summary>
        private readonly Action _timeoutAction;

        /// <summary>
        /// Backing field for CancelAction, which ShowCancelPopup passes to the dialog under its
        /// okAction parameter.
        /// </summary>
        private Action _CancelAction;

        /// <summary>
        /// Backing field for OkAction, which the constructor sets to navigate back one page.
        /// </summary>
        private Action _okAction;

        /// <summary>
        ///     Confirm Payment command
        /// </summary>
        public CustomCommand ConfirmPaymentCommand
        {
            get => _confirmPaymentCommand;
            // Replacing the command through the setter raises a change notification, so the bound
            // button picks up the new command that the success or error handler assigns.
            set => SetProperty(ref _confirmPaymentCommand, value);
        }

        /// <summary>
        ///     The open dialer command
        /// </summary>
        public DelegateCommand<string> OpenDialerCommand { get; private set; }

        /// <summary>
        /// Starts true; the success and error handlers set it false once the payment has finished.
        /// </summary>
        private bool _isEditModeDisabled = true;
        /// <summary>
        ///     Gets or sets the contact number
        /// </summary>
        public string ContactNumber
        {
            get => _contactNumber;
            // Every contact number change also raises a notification for ErrorMessage, so views
            // bound to the message re-read it together with the number.
            set { SetProperty(ref _contactNumber, value);
                RaisePropertyChanged(nameof(this.ErrorMessage));
                
            }
        }
         private string _contactNumber;
        /// <summary>
        ///     Get Set to disable and enable edit mode
        /// </summary>
        public bool IsEditModeDisabled
        {
            get => _isEditModeDisabled;
            set => SetProperty(ref _isEditModeDisabled, value);
        }

        /// <summary>
        /// Starts true; the success handler hides the back button so the user leaves through the
        /// Return to Home command instead.
        /// </summary>
        private bool _isHasbackButton = true;

        /// <summary>
        ///     Get Set to show or hide the back button
        /// </summary>
        public bool IsHasbackButton
        {
            get => _isHasbackButton;
            set => SetProperty(ref _isHasbackButton, value);
        }

        private bool _isPolicyVisible = true;

        /// <summary>
        ///     Get Set to Policy label enable or disable
        /// </summary>
        public bool IsPolicyVisible
        {
            get => _isPolicyVisible;
            set => SetProperty(ref _isPolicyVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is reference number visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is reference number visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsReferenceNumberVisible
        {
            get => _isReferenceNumberVisible;
            set => SetProperty(ref _isReferenceNumberVisible, value);
        }

        /// <summary>
        /// Starts true; the success handler sets it true again while hiding IsMessageNoteVisible1,
        /// so only this note remains after a successful payment.
        /// </summary>
        private bool _isMessageNoteVisible = true;

        /// <summary>
        /// Gets or sets a value indicating whether is message note visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is message note visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMessageNoteVisible
        {
            get => _isMessageNoteVisible;
            set => SetProperty(ref _isMessageNoteVisible, value);
        }

        /// <summary>
        /// Starts true like IsMessageNoteVisible; it is the note that the success handler hides.
        /// </summary>
        private bool _isMessageNoteVisible1 = true;


        /// <summary>
        /// Gets or sets a value indicating whether is message note visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is message note visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMessageNoteVisible1
        {
            get => _isMessageNoteVisible1;
            set => SetProperty(ref _isMessageNoteVisible1, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether is error visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is error visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsErrorVisible
        {
            get => _isErrorVisible;
            set => SetProperty(ref _isErrorVisible, value);
        }

        /// <summary>
        /// Starts true; ConfirmPayment hides the main layout while processing, and both completion
        /// handlers bring it back.
        /// </summary>
        private bool _isMainLayoutVisible = true;

        /// <summary>
        /// Gets or sets a value indicating whether is main layout visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is main layout visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMainLayoutVisible
        {
            get => _isMainLayoutVisible;
            set => SetProperty(ref _isMainLayoutVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is process layout visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is process layout visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsProcessLayoutVisible
        {
            get => _isProcessLayoutVisible;
            set => SetProperty(ref _isProcessLayoutVisible, value);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether is message processing visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is message processing visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsProcessingMessageVisible
        {
            get => _isProcessingMessageVisible;
            set => SetProperty(ref _isProcessingMessageVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is type account.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is type account; otherwise, <c>false</c>.
        /// </value>
        public bool IsTypeAccount
        {
            get => _isTypeAccount;
            set => SetProperty(ref _isTypeAccount, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is type card.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is type card; otherwise, <c>false</c>.
        /// </value>
        public bool IsTypeCard
        {
            get => _isTypeCard;
            set => SetProperty(ref _isTypeCard, value);
        }

        /// <summary>
        /// Gets or sets the confir payment header.
        /// </summary>
        /// <value>
        /// The confir payment header.
        /// </value>
        public string ConfirPaymentHeaderText
        {
            get => _confirPaymentHeaderText;
            set => SetProperty(ref _confirPaymentHeaderText, value);
        }

        /// <summary>
        /// Gets or sets the payment reference number.
        /// </summary>
        /// <value>
        /// The payment reference number.
        /// </value>
        public string PaymentReferenceNumber
        {
            get => _paymentReferenceNumber;
            set => SetProperty(ref _paymentReferenceNumber, value);
        }

        /// <summary>
        /// Gets or sets the success message.
        /// </summary>
        /// <value>
        /// The success message.
        /// </value>
        public string SuccessMessage
        {
            get => _successMessage;
            set => SetProperty(ref _successMessage, value);
        }
        /// <summary>
        /// Gets or sets the NavigationFromScreen.
        /// </summary>
        /// <value>
        /// The NavigationFromScreen.
        /// </value>
        public string NavigationFromScreen
        {
            get => _navigationFromScreen;
            set => SetProperty(ref _navigationFromScreen, value);
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }
        /// <summary>
        /// Button caption; LoadNavigateionData sets it to the confirm label, and the success or
        /// error handler swaps it for a return caption.
        /// </summary>
        public string PaymentButtonText
        {
            get => _paymentButtonText;
            set => SetProperty(ref _paymentButtonText, value);
        }
        /// <summary>
        /// Accessibility name for the payment button, changed together with PaymentButtonText at
        /// each step.
        /// </summary>
        public string PaymentButtonTextAutomation
        {
            get => _paymentButtonTextAutomation;
            set => SetProperty(ref _paymentButtonTextAutomation, value);
        }
        public string TotalPaymentAmountText
        {
            get => _totalPaymentAmountText;
            set => SetProperty(ref _totalPaymentAmountText, value);
        }
        public string PolicyNumber
        {
            get => _policyNumber;
            set => SetProperty(ref _policyNumber, value);
        }
        /// <summary>
        /// Fee notice text that LoadData builds by appending and the success handler rebuilds from
        /// empty.
        /// </summary>
        public string ProcessingFee
        {
            get => _processingfee;
            set => SetProperty(ref _processingfee, value);
        }
        /// <summary>
        /// Passed to the cancel confirmation dialog under the dialog's okAction parameter.
        /// </summary>
        public Action CancelAction
        {
            get => _CancelAction;
            set => SetProperty(ref _CancelAction, value);
        }
        /// <summary>
        /// Set by the constructor to go back one page; passed to the cancel confirmation dialog
        /// under the dialog's cancelAction parameter.
        /// </summary>
        public Action OkAction
        {
            get => _okAction;
            set => SetProperty(ref _okAction, value);
        }
        /// <summary>
        /// Asks the user to confirm leaving a payment that came from the add-card flow. The action
        /// keys are crossed against the property names: cancelAction carries OkAction, which goes
        /// back, and okAction carries CancelAction. These sit alongside a cancel button captioned
        /// Ok and an ok button captioned with the policy cancel text.
        /// </summary>
        private void ShowCancelPopup()
        {
            var popupParameters = new DialogParameters()
            {
                { "title", AppResources.Are_you_sure},
                { "message", $"Are you sure you want to cancel the payment?"},
                { "cancelButton", "Ok" },
                { "okButton", AppResources.Policy_Cancel },
                {"cancelAction",this.OkAction},
                {"okAction",this.CancelAction}
            };

            DialogService.ShowDialog("DialogView", popupParameters);
        }
        /// <summary>
        /// Back press handling: only when the user came from the screen named exactly "Add new
        /// card" (case-sensitive comparison) is the confirmation dialog shown; from any other
        /// screen it simply goes back a page.
        /// </summary>
        protected override async Task OnBackPressed()
        {
            if (this.NavigationFromScreen.Equals("Add new card"))
            {
                ShowCancelPopup();
            }
            else
            {
                await this.NavigationService.GoBackAsync();
            }
            
        }
        /// <summary>
        /// Used by both the success command and the timeout dialog; it clears PausePaymentPolling
        /// first, undoing the pause that ShowTimeoutPopup sets, then leaves for the root page.
        /// </summary>
        private async Task NavigatetoHome()
        {
            _paymentManager.PausePaymentPolling = false;
           await NavigationService.GoBackToRootAsync();
        }
        /// <summary>
        /// Backing fields for the bound properties; each starts null or false until navigation data
        /// or a payment result fills it.
        /// </summary>
        private string _navigationFromScreen;
        private string _paymentButtonText;
        private string _paymentButtonTextAutomation;
        private string _totalPaymentAmountText;
        private string _policyNumber;
        private string _processingfee;
        private string _confirPaymentHeaderText;
        private string _paymentReferenceNumber;
        private string _successMessage;
        private string _errorMessage;

        private bool _isReferenceNumberVisible;
        private bool _isErrorVisible;
        private bool _isProcessLayoutVisible;
        private bool _isProcessingMessageVisible;
        private bool _isTypeAccount;
        private bool _isTypeCard;
        private string _paymentAmount;
        private string _paymentAmountInDoller;
        private string _processingMessage;
        private string _paymentMappingId;
        private string _policySummaryId;
        private string _cardType;
        private ImageSource _cardIcon;
        private ImageSource _processingImage;
        private string _number;


        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmPaymentViewModel" /> class
        /// </summary>
        /// <param name="navigationService">Navigation service instance</param>
        /// <param name="dialogService">Dialog service instance</param>
        /// <param name="logger">Logger instance</param>
        public ConfirmPaymentViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPaymentManager paymentManager, ILocalCache localCache, ISessionStore sessionStore, IBillingPaymentService billingPaymentService) :
            base(navigationService, dialogService, logger)
        {
            Title = "ConfirmPaymentView";

            _paymentManager = paymentManager;
            _sessionStore = sessionStore;
            _billingPaymentService = billingPaymentService;

            // The first command starts a payment; the success and error handlers later replace it,
            // so the same button moves on to Home or back to payment methods.
            ConfirmPaymentCommand = new CustomCommand(async () => await ConfirmPayment());
            // Kept in a field so ShowTimeoutPopup passes the same delegate each time the dialog
            // opens.
            _timeoutAction = new Action(async () => await NavigatetoHome());
            OkAction = new Action(async () => await this.GoBackToPreviousScreen());
            OpenDialerCommand = new DelegateCommand<string>(DialNumber => this.OpenDialer(DialNumber));

            // The dialer is resolved from the application's container rather than injected;
            // Application.Current must be a PrismApplication when the view model is built, or the
            // cast throws.
            this._phoneDialer = ((PrismApplication)Application.Current).Container.Resolve<IPhoneDialer>();

            // In a new instance the field is still null, so a source is created here; OnAppearing
            // repeats the same check after OnDisappearing clears it.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // Not awaited, so the constructor returns while the fee request is still running;
            // LoadData catches and reports its own failures.
            LoadData();
        }

        /// <summary>
        /// Loads the data.
        /// </summary>
        /// <returns>A task that loads the convenience fees and builds the processing fee text</returns>
        private async Task LoadData()
        {
            // Offline users get no fee text at all: ProcessingFee stays null and IsBusy is never
            // set.
            if (this.IsOffline)
            {
                return;
            }

            this.IsBusy = true;

            try
            {
                // The policy source system selects which fee comes back; the token comes from the
                // source created in the constructor.
                this._convenienceFeesDetails = await _billingPaymentService.GetConvenienceFeesDetails(this._sessionStore.UserProfile.PolicySourceSystem, this._cancellationTokenSource.Token);
                
                // A null result and a null fee both take the generic wording, which omits the
                // amount.
                if (this._convenienceFeesDetails?.ConvenienceFees == null)
                {
                    // ProcessingFee starts null, so the first append yields this sentence alone;
                    // the two appends join into one notice.
                    this.ProcessingFee += $"Credit/Debit card payments are subject to a";
                    this.ProcessingFee += $" third-party processing fee. You can avoid this fee by signing up for automatic payments before your next installment payment.";
                }
                else
                {
                this.ProcessingFee += $"Credit/Debit card payments are subject to a ";
                // The first $ opens the interpolation and the second is a literal dollar sign. The
                // fee is parsed with invariant culture and rounded to cents away from zero:
                // "3.456" becomes 3.46 and the text reads "$3.46". A whole fee such as "5" prints
                // as "$5" because the double is formatted without a fixed pattern.
                this.ProcessingFee = this.ProcessingFee + $"${Math.Round(double.Parse(this._convenienceFeesDetails.ConvenienceFees, CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero)}";
                this.ProcessingFee += $" third-party processing fee. You can avoid this fee by signing up for automatic payments before your next installment payment.";

                }
                
            }
            catch (Exception ex)
            {
                // Any failure, including an unparseable fee, appears as an alert and is reported;
                // finally clears IsBusy either way.
                this.ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);
            }
            finally
            {
                this.IsBusy = false;
            }
        }


        /// <summary>
        /// Opens the dialer.
        /// </summary>
        /// <param name="dialNumber">The dial number.</param>
        private void OpenDialer(string dialNumber)
        {

            // The tap is tracked before dialing, so it is counted even when opening the dialer
            // fails.
            Analytics.TrackButtonTap("Dialog Contact Button");

            // Each failure is only reported to analytics; the user sees no message.
            try
            {
                _phoneDialer.Open(dialNumber);

            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
                Analytics.ReportException(anEx);
            }

            #region API 5 & 8 Exceptions
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
                Analytics.ReportException(ex);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex);
                // Other error has occurred.
            }

            #endregion
        }

        /// <summary>
        /// Gos the back to previous screen.
        /// </summary>
        /// <returns>A task that navigates back to the previous screen</returns>
        private async Task GoBackToPreviousScreen()
        {
            // Target of OkAction, set in the constructor.
            await this.NavigationService.GoBackAsync();

        }

        /// <summary>
        /// Payments the proccesing event.
        /// </summary>
        /// <param name="paymentErrror">The payment errror.</param>
        protected override void PaymentProccesingEvent(string paymentErrror)
        {
            // Only non-empty error strings are logged; null or empty ones are ignored.
            if (!string.IsNullOrEmpty(paymentErrror))
            {
                Logger.Log("Payment Error: " + paymentErrror);
            }
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Each key is optional; a missing key leaves the property's earlier value, and present
            // values are taken through ToString.
            if (parameters != null && parameters.ContainsKey("PaymentMappingId"))
            {
                this.PaymentMappingId = parameters["PaymentMappingId"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("Cardtype"))
            {
                this.CardType = parameters["Cardtype"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("Number"))
            {
                this.Number = parameters["Number"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("SelectedAmount"))
            {
                this.PaymentAmount = parameters["SelectedAmount"].ToString();
                // Dollar signs are stripped from the stored text, e.g. "$25.5" becomes "25.5", the
                // form that ConfirmPayment later parses as the amount.
                this.PaymentAmount = this.PaymentAmount.Replace("$", "");
            }

            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                this.NavigationFromScreen = parameters["NavigationScreenName"].ToString();
            }
            // Runs even when parameters is null; it fills the session-based values and the default
            // captions.
            this.LoadNavigateionData();
        } // load the page data based on the user selected data


        /// <summary>
        /// Left margins for the card number texts, which LoadNavigateionData sets according to
        /// whether a card icon was found.
        /// </summary>
        public Thickness CardMrginPlaceHolder
        {
            get => this._cardMrginPlaceHolder;
            set => SetProperty(ref this._cardMrginPlaceHolder, value);
        }
        public Thickness CardMrginLabel
        {
            get => this._cardMrginLabel;
            set => SetProperty(ref this._cardMrginLabel, value);
        }

        /// <summary>
        /// Load the page data based on the user selected data
        /// </summary>
        private void LoadNavigateionData()
        {
            // Both values are read from the session profile on every navigation, not from the
            // navigation parameters.
            this.PolicyNumber = this._sessionStore.UserProfile.PolicyNumber.ToString();
            this.PolicySummaryId = this._sessionStore.UserProfile.PolicySummaryId.ToString();

            // With no icon for the card type, a negative left margin of -5 closes the gap the icon
            // would take; with an icon, the texts sit 5 units to its right. The label keeps a top
            // offset of 6 in both cases.
            this.CardIcon = CommonHelper.GetCardIcon(this.CardType);
            if (CardIcon.IsEmpty)
            {
                CardMrginLabel = new Thickness(-5, 6, 0, 0);
                CardMrginPlaceHolder = new Thickness(-5, 0, 0, 0);
             
            }
            else
            {

                CardMrginLabel = new Thickness(5, 6, 0, 0);
                    CardMrginPlaceHolder = new Thickness(5, 0, 0, 0);
            }

            // These captions put the screen in its confirm state; the completion handlers later
            // overwrite several of them.
            this.ConfirPaymentHeaderText =AppResources.Confirm_Payment;
            this.PaymentButtonText = AppResources.Confirm_Payment;
            this.PaymentButtonTextAutomation = AppResources.Confirm_Payment_Button;
            this.ProcessingMessage =AppResources.PaymentProcessingMessage;
            this.TotalPaymentAmountText =AppResources.Payment_Amount_Total;


        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // OnDisappearing clears the source, so a page that reappears gets a fresh one here.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
         
            // Subscribing here and unsubscribing in OnDisappearing keeps one subscription per
            // appearance; without the removal, each return to the page would add another handler,
            // and a single result would run the handler several times.
            this._paymentManager.PaymentProcessCompletedWithSuccess += PaymentManager_PaymentProcessCompletedWithSuccess;
            this._paymentManager.PaymentProcessCompletedWithError += PaymentManager_PaymentProcessCompletedWithError;
            this._paymentManager.PaymentProcessTimeout += this.PaymentManager_PaymentProcessTimeout;
        }

        private void PaymentManager_PaymentProcessTimeout()
        {
            Logger.Log("It is taking too long to complete the payment processing");
            // Only pauses polling and shows the dialog; the page stays on its processing layout
            // until the user leaves.
            this.ShowTimeoutPopup();
        }
        /// <summary>
        /// Handles the <see cref="PaymentManager_PaymentProcessCompletedWithError" /> event.
        /// </summary>
        /// <param name="error">The error.</param>
        private  void PaymentManager_PaymentProcessCompletedWithError(string error)
        {
            // Returns from the processing layout to the main layout in error mode and turns the
            // main button into a return to payment methods.
            this.IsEditModeDisabled = false;
            this.PaymentButtonText = "Return to Payment Methods";
            this.PaymentButtonTextAutomation = "Return to Payment Methods Button";
            this.IsMainLayoutVisible = true;
            this.IsProcessLayoutVisible = false;
            
            this.IsErrorVisible = true;
            this.TotalPaymentAmountText = "Custom Payment Amount Total";
            // An error text containing "Declined" in any letter case gets the verify-and-retry
            // wording; any other error gets the generic wording. Both end with "call" so the view
            // can place ContactNumber after them.
            if (error.Contains("Declined", StringComparison.OrdinalIgnoreCase))
            {
                this.ErrorMessage = "Your payment was unsuccessful. Please verify the payment information and try again or call ";

            }
            else
            {
                this.ErrorMessage = "Your transaction was unsuccessful.\r\n Please call  ";
            }
            // Set after ErrorMessage; the ContactNumber setter also raises a change notice for
            // ErrorMessage.
            this.ContactNumber = AppResources.Phone_Number_Value;
            // The replacement command sends the user back a page instead of retrying; after this,
            // the failure (IsErrorVisible, true at this point) is published to other subscribers
            // through the event aggregator.
            this.ConfirmPaymentCommand = new CustomCommand(async () => await NavigatetoPaymentMethods());
            ((PrismApplication)Application.Current).Container.Resolve<IEventAggregator>().GetEvent<PaymentFailureEvent>().Publish(this.IsErrorVisible);
        }

        /// <summary>
        /// Handles the <see cref="PaymentManager_PaymentProcessCompletedWithSuccess" /> event.
        /// </summary>
        private void PaymentManager_PaymentProcessCompletedWithSuccess(string confirmationNumber)
        {
            ((PrismApplication)Application.Current).Container.Resolve<IViewStoreRefreshManager>().InitiateViewStoreAsync().SafeFireAndForget(null);

            // Before this, the view store refresh is started and not awaited, so the success
            // screen is filled in without waiting for it.
            this.IsEditModeDisabled = false;
            this.ConfirPaymentHeaderText = "Payment Complete";
            this.PaymentButtonText = "Return to Home";
            this.PaymentButtonTextAutomation= "Return to Home Button" ;
            // The processing area now shows a check icon and "Success!" in place of the clock icon
            // and "Processing..." that ConfirmPayment set.
            this.ProcessingImage = ImageSource.FromFile("icon_check");
            this.SuccessMessage = "Success!";
            this.IsProcessingMessageVisible = false;
            // The same button now returns home, which also resumes payment polling.
            this.ConfirmPaymentCommand = new CustomCommand(async () => await NavigatetoHome());
            // Hiding the back button leaves the Return to Home command as the way off the page.
            this.IsHasbackButton = false;
            this.PaymentReferenceNumber = confirmationNumber;
            this.IsReferenceNumberVisible = true;
            this.IsMessageNoteVisible = true;
            this.IsMessageNoteVisible1 = false;

            // Cleared first, unlike in LoadData, so the success note replaces the earlier fee
            // notice instead of being appended to it.
            this.ProcessingFee = string.Empty;

            if (this._convenienceFeesDetails?.ConvenienceFees == null)
            {
                this.ProcessingFee += $"Please note: Your payment is subject to a third-party processing fee which is not included in the total.";
            }
            else
            {
                this.ProcessingFee += $"Please note: Your payment amount above does not include the third-party processing fee of ";
                // Same rounding as in LoadData: a fee of "3.456" ends the note with "$3.46".
                this.ProcessingFee = this.ProcessingFee + $"${Math.Round(double.Parse(this._convenienceFeesDetails.ConvenienceFees, CultureInfo.InvariantCulture), 2, MidpointRounding.AwayFromZero)}";
            }

            // The layout swap waits 2000 ms on a background task, so the success check stays
            // visible in the processing layout for about two seconds; the property changes are
            // then marshalled back onto the main thread through IMainThread.
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                ((PrismApplication)Application.Current).Container.Resolve<IMainThread>().BeginInvokeOnMainThread(() =>
                {
                    this.IsMainLayoutVisible = true;
                    this.IsProcessLayoutVisible = false;

                });
            });
        }

        /// <summary>
        /// Handles the <see cref="E:Disappearing" /> event.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // OnAppearing creates a new source when this field is null.
            _cancellationTokenSource = null;

            // Mirrors the three subscriptions made in OnAppearing.
            this._paymentManager.PaymentProcessCompletedWithSuccess -= PaymentManager_PaymentProcessCompletedWithSuccess;
            this._paymentManager.PaymentProcessCompletedWithError -= PaymentManager_PaymentProcessCompletedWithError;
            this._paymentManager.PaymentProcessTimeout -= this.PaymentManager_PaymentProcessTimeout;
        }

        /// <summary>
        /// Confirms the payment.
        /// </summary>
        private async Task ConfirmPayment()
        {
            // With no connection, the helper shows an alert and nothing on screen changes.
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
            try
            {

                // Switches to the processing layout with a clock icon before starting the payment,
                // so the user sees progress; the outcome arrives later through the payment manager
                // events, not from this call.
                this.IsMainLayoutVisible = false;
                this.IsProcessLayoutVisible = true;
                this.IsProcessingMessageVisible = true;
                this.SuccessMessage = "Processing...";
                this.ProcessingImage = ImageSource.FromFile("icon_clock");
                // The amount text is parsed with double.Parse, e.g. "25.5" becomes 25.5; the call
                // is not awaited, and completion is reported through the events subscribed in
                // OnAppearing.
                this._paymentManager.InitiatePaymentAsync(this.PolicySummaryId, this.PaymentMappingId, double.Parse(this.PaymentAmount),this.PolicyNumber);
            }
            catch (Exception ex)
            {
                // An exception here shows an alert and is reported; the visibility flags already
                // set above stay as they are.
                this.ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);
            }
        }

        /// <summary>
        /// Bound by the error handler as the replacement payment button command.
        /// </summary>
        private async Task NavigatetoPaymentMethods()
        {
            await NavigationService.GoBackAsync();
        }

        private void ShowTimeoutPopup()
        {
            // Pauses polling before the dialog opens; the dialog receives _timeoutAction as its
            // okAction, which clears the pause and returns to the root page.
            this._paymentManager.PausePaymentPolling = true;

            var popupParameters = new DialogParameters()
            {
                { "title", "Payment Processing."},
                { "message", $"It's taking longer than usual to process your payment. If you do not receive a payment confirmation email within the next 24 hours, please call 1-800-555-0100"},
                { "okButton", "Return To Home Screen"},
                { "okAction", this._timeoutAction }
            };

            DialogService.ShowDialog("DialogWithOneButtonView", popupParameters);
        }
        public string PaymentAmount
        {
            get => this._paymentAmount;
            set
            {
                SetProperty(ref this._paymentAmount, value);
                // PaymentAmountAutomation is computed from this value, so its change notice is
                // raised by hand.
                RaisePropertyChanged(nameof(this.PaymentAmountAutomation));
                var doublevalue = Convert.ToDouble(this._paymentAmount);
                this.PaymentAmountInDoller = "$" + doublevalue.ToString("0.00");
            }
        }

        public string PaymentAmountInDoller
        {
            get => this._paymentAmountInDoller;
            set
            {
                SetProperty(ref this._paymentAmountInDoller, value);
                RaisePropertyChanged(nameof(this.PaymentAmountAutomation));
            }
        }

        /// <summary>
        /// Reads the raw amount, not the formatted one, e.g. "25.5 dollars".
        /// </summary>
        public string PaymentAmountAutomation => this.PaymentAmount + " dollars";

        public string ProcessingMessage
        {
            get => this._processingMessage;
            set => SetProperty(ref this._processingMessage, value);
        }

        public string PaymentMappingId
        {
            get => this._paymentMappingId;
            set => SetProperty(ref this._paymentMappingId, value);
        }

        public string PolicySummaryId
        {
            get => this._policySummaryId;
            set => SetProperty(ref this._policySummaryId, value);
        }

        public string CardType
        {
            get => this._cardType;
            set => SetProperty(ref this._cardType,value);
        }
        public ImageSource CardIcon
        {
            get => this._cardIcon;
            set => SetProperty(ref this._cardIcon, value);
        }
       
        public ImageSource ProcessingImage
        {
            get => _processingImage;
            set => SetProperty(ref _processingImage, value);
        }

        
        public string Number
        {
            get => this._number;
            set
            {
                SetProperty(ref this._number, value);
                // NumberAutomationName is computed from Number, so its change notice is raised
                // here.
                RaisePropertyChanged(nameof(this.NumberAutomationName));
            }
        }

        public string NumberAutomationName
        {
            get
            {
                // Null, empty or blank numbers give an empty accessibility name.
                if (string.IsNullOrWhiteSpace(this.Number))
                {
                    return string.Empty;
                }

                // Keeps at most the last four characters: "4111111111111234" yields "Card Number
                // Ending with 1234", while a two-character "12" is kept whole because Math.Max
                // clamps the start index at 0.
                return  "Card Number Ending with " + this.Number.Substring(Math.Max(0, this.Number.Length - 4));
            }
        }
    }

}
