/*
 * A view model for a card-entry screen that verifies, tokenizes and registers a new payment card.
 * OnAppearing starts creating a billing session key in the background. MaskCardNumberCommand keeps
 * the full number, checks it against a card endpoint chosen by the user's policy source system,
 * and then masks the displayed number. ValidateCardExpiryDateCommand parses the expiry into month
 * and year. AddNewCardCommand sends the session key, the unmasked number and the parsed expiry to
 * tokenization, registers the returned token with the billing service and navigates. So masking
 * and expiry validation must run before adding the card, and every service call shares one
 * cancellation token source.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Models;
    using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
    using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
    using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
    using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class AddNewCardViewModel : BaseViewModel
    {
        private readonly IBillingPaymentService _billingPaymentService;
        private readonly IAddCardRestApiClient _addCardRestApiClient;
        private readonly ISessionStore _sessionStore;
        private readonly ILogger _logger;
        /// <summary>
        /// Created in the constructor and again in OnAppearing after OnDisappearing drops it; every
        /// service call reads its Token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// The value the user sees; after a successful verification it holds asterisks plus the
        /// last four digits.
        /// </summary>
        private string _cardNumber = string.Empty;
        private string _navigationFromScreen;
        private string _selectedAmount;
        /// <summary>
        /// The full 16-character number captured before masking; verification and tokenization read
        /// this, not CardNumber.
        /// </summary>
        private string _cardUnmaskedNumber = string.Empty;
        private bool _shouldShowError;
        private string _sessionKey;
        private int _cardExpirationMonth;
        private int _cardExpirationYear;
        private string _paymentCardUse;
        private bool _isSavedForFutureReference;
        private bool _isSavedForFutureReferenceVisible;
        private bool _isErrorVisible;
        private string _errorMessage;
        private Action _CancelAction;
        private Action _okAction;
        private string _cardExpirationDate;
        private bool _isExpirationDateLabelVisible;
        private string _cardHolderName;
        private string _zipCode = "";
        /// <summary>
        /// Result of the last expiry check; it starts true so the button depends only on the text
        /// fields until an expiry is validated.
        /// </summary>
        private bool _isEnableAddNewCardButton = true;

        /// <summary>
        /// Wires the commands and sets OkAction to navigate back; CancelAction is not assigned
        /// here.
        /// </summary>
        public AddNewCardViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IBillingPaymentService billingPaymentService, ISessionStore sessionStore, IAddCardRestApiClient addCardRestApiClient) : base(navigationService, dialogService, logger)
        {
            Title = "Add new card";
            _billingPaymentService = billingPaymentService;
            _addCardRestApiClient = addCardRestApiClient;
            _sessionStore = sessionStore;
            _logger = logger;
            CancelCardCommand = new CustomCommand(() => ShowCancelPopup());
            AddNewCardCommand = new CustomCommand(async () => await AddNewCard());
            MaskCardNumberCommand = new CustomCommand(async () => await MaskCardNumber());
            ValidateCardExpiryDateCommand = new CustomCommand(() => ValidateCardExpiryDate());
            OkAction = async () => await GoBackToPreviousScreen();
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        public CustomCommand CancelCardCommand { get; private set; }

        public CustomCommand AddNewCardCommand { get; private set; }

        public CustomCommand MaskCardNumberCommand { get; private set; }

        public CustomCommand ValidateCardExpiryDateCommand { get; private set; }

        public string NavigationFromScreen { get => _navigationFromScreen; set => SetProperty(ref _navigationFromScreen, value); }

        public string SelectedAmount { get => _selectedAmount; set => SetProperty(ref _selectedAmount, value); }

        public bool ShouldShowError { get => _shouldShowError; set => SetProperty(ref _shouldShowError, value); }

        public string SessionKey { get => _sessionKey; set => SetProperty(ref _sessionKey, value); }

        public int CardExpirationMonth { get => _cardExpirationMonth; set => SetProperty(ref _cardExpirationMonth, value); }

        public int CardExpirationYear { get => _cardExpirationYear; set => SetProperty(ref _cardExpirationYear, value); }

        public string PaymentCardUse { get => _paymentCardUse; set => SetProperty(ref _paymentCardUse, value); }

        /// <summary>
        /// The token source is recreated here because OnDisappearing sets it to null when the page
        /// hides.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // The session call is fire-and-forget, so CreateSessionKey catches its own exceptions
            // instead of letting them surface here.
            _ = Task.Run(async () => await CreateSessionKey());
        }

        /// <summary>
        /// Fetches the session key that both card verification and tokenization send; a failure
        /// shows the message and clears the card entry.
        /// </summary>
        private async Task CreateSessionKey()
        {
            IsBusy = true;

            try
            {
                var result = await _billingPaymentService.CreateSession(_sessionStore.UserProfile.PolicySourceSystem, _cancellationTokenSource.Token);
                SessionKey = result.SessionKey;
            }
            catch (Exception ex)
            {
                ShowErrorBanner(ex.Message, true);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only the reference is dropped; the source is not cancelled, and the next OnAppearing
            // creates a fresh one.
            _cancellationTokenSource = null;
        }

        /// <summary>
        /// Both parameters are optional; Loaddata runs last because it branches on
        /// NavigationFromScreen.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                NavigationFromScreen = parameters["NavigationScreenName"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("SelectedAmount"))
            {
                SelectedAmount = parameters["SelectedAmount"].ToString();
            }
            Loaddata();
        }

        /// <summary>
        /// For example, "4111111111111111" (16 characters, no '*') is stored as CardUnmaskedNumber,
        /// verified, and then shown as "************1111". A value already containing '*' keeps the
        /// stored unmasked number, so verification reruns on it. Values shorter than 16 clear both
        /// fields through the error banner. Values longer than 16 leave CardUnmaskedNumber
        /// unchanged.
        /// </summary>
        private async Task MaskCardNumber()
        {
            // Resetting first means the check after verification reflects only this run, because
            // ShowErrorBanner is what sets the flag.
            ShouldShowError = false;
            try
            {
                if (!string.IsNullOrEmpty(CardNumber))
                {
                    if (CardNumber.Length < 16)
                    {
                        ShowErrorBanner("Invalid card number. Please check your card number and try again.", true);
                        return;
                    }

                    if (CardNumber.Length == 16 && !CardNumber.Contains("*"))
                    {
                        CardUnmaskedNumber = CardNumber;
                    }

                    await IsCardValidation(CardUnmaskedNumber);

                    if (!ShouldShowError)
                    {
                        // Keeps the last four characters and left-pads with '*' back to the
                        // original length.
                        CardNumber = CardNumber.Substring(CardNumber.Length - 4).PadLeft(CardNumber.Length, '*');
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Only "PolicyCenter" and "AutoPilot" map to configured base URLs. Any other value, null
        /// included, yields an empty string.
        /// </summary>
        private string GetVerifiedCardUrlBySourceSystem(string sourceSystem)
        {
            switch (sourceSystem)
            {
                case "PolicyCenter":
                    return Helpers.UriHelper.CombineUri(AppConfigurations.Instance().GetValue("guideWireCardBaseUrl"));

                case "AutoPilot":
                    return Helpers.UriHelper.CombineUri(AppConfigurations.Instance().GetValue("autoPilotCardBaseUrl"));

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Creates a session key inline when the background creation has not produced one yet or
        /// failed. On success the card type goes into PaymentCardUse, which AddNewCard later sends.
        /// A rejected number shows an error but keeps the entry. An exception clears it.
        /// </summary>
        private async Task IsCardValidation(string cardUnmaskedNumber)
        {
            IsBusy = true;

            try
            {
                if (string.IsNullOrEmpty(SessionKey))
                {
                    await CreateSessionKey();
                }

                var cardVerificationUrl = GetVerifiedCardUrlBySourceSystem(_sessionStore.UserProfile.PolicySourceSystem);

                var response = await _addCardRestApiClient.VerifyCreditCardNumber(_sessionStore.UserProfile.PolicySourceSystem, cardVerificationUrl, SessionKey, cardUnmaskedNumber, _cancellationTokenSource.Token);
                if (response.IsSuccess)
                {
                    PaymentCardUse = response.TypeOfCard;
                    ShouldShowError = false;
                }
                else
                {
                    PaymentCardUse = string.Empty;
                    ShowErrorBanner("Invalid card number. Please check your card", false);
                }
            }
            catch (Exception ex)
            {
                ShowErrorBanner(ex.Message, true);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Used as OkAction, so it runs from the confirmation dialog's "Go Back" button.
        /// </summary>
        private async Task GoBackToPreviousScreen()
        {
            var navigationParams = new NavigationParameters
            {
                { "NavigationBack", "False" }
            };
            await NavigationService.GoBackAsync(navigationParams);
        }

        /// <summary>
        /// Mapping is crossed: the dialog's cancelAction slot, labelled Go Back, gets OkAction,
        /// which navigates back, and its okAction slot, labelled with the cancel resource, gets
        /// CancelAction.
        /// </summary>
        private void ShowCancelPopup()
        {
            DialogService.ShowDialog("DialogView", new DialogParameters
                {
                    { "title", AppResources.Are_you_sure },
                    { "message", AppResources.Cancel_Message },
                    { "cancelButton", AppResources.Go_Back },
                    { "okButton", AppResources.Policy_Cancel },
                    { "cancelAction", OkAction },
                    { "okAction", CancelAction}
                });
        }

        public bool IsSavedForFutureReference { get => _isSavedForFutureReference; set => SetProperty(ref _isSavedForFutureReference, value); }

        public bool IsSavedForFutureReferenceVisible { get => _isSavedForFutureReferenceVisible; set => SetProperty(ref _isSavedForFutureReferenceVisible, value); }

        public bool IsErrorVisible { get => _isErrorVisible; set => SetProperty(ref _isErrorVisible, value); }

        public string ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }

        public Action CancelAction { get => _CancelAction; set => SetProperty(ref _CancelAction, value); }

        public Action OkAction { get => _okAction; set => SetProperty(ref _okAction, value); }

        /// <summary>
        /// The enable flag and opacity are computed from this value, so their change notifications
        /// are raised by hand after every set.
        /// </summary>
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                SetProperty(ref _cardNumber, value);
                RaisePropertyChanged(nameof(IsEnableAddNewCardButton));
                RaisePropertyChanged(nameof(OpacityValue));
            }
        }

        public string CardUnmaskedNumber { get => _cardUnmaskedNumber; set => SetProperty(ref _cardUnmaskedNumber, value); }

        /// <summary>
        /// Raises the same derived notifications as CardNumber, even though the getter of
        /// IsEnableAddNewCardButton reads the expiry only through the flag set by validation.
        /// </summary>
        public string CardExpirationDate
        {
            get => _cardExpirationDate;
            set
            {
                SetProperty(ref _cardExpirationDate, value);
                RaisePropertyChanged(nameof(IsEnableAddNewCardButton));
                RaisePropertyChanged(nameof(OpacityValue));
            }
        }

        public bool IsExpirationDateLabelVisible { get => _isExpirationDateLabelVisible; set => SetProperty(ref _isExpirationDateLabelVisible, value); }

        public string CardHolderName { get => _cardHolderName; set => SetProperty(ref _cardHolderName, value); }

        public string ZipCode
        {
            get => _zipCode;
            set
            {
                SetProperty(ref _zipCode, value);
                RaisePropertyChanged(nameof(IsEnableAddNewCardButton));
                RaisePropertyChanged(nameof(OpacityValue));
            }
        }

        /// <summary>
        /// True only when number, holder name and zip are non-blank and the last expiry validation
        /// passed. The setter changes only the backing flag, so the text fields still gate the
        /// result.
        /// </summary>
        public bool IsEnableAddNewCardButton
        {
            get => !string.IsNullOrWhiteSpace(CardNumber) && !string.IsNullOrWhiteSpace(CardHolderName) && !string.IsNullOrWhiteSpace(ZipCode.ToString()) && _isEnableAddNewCardButton;
            set => SetProperty(ref _isEnableAddNewCardButton, value);
        }

        public double OpacityValue
        {
            // The button is drawn at half opacity when disabled and fully opaque otherwise.
            get => (IsEnableAddNewCardButton == false) ? 0.5 : 1.0;
        }

        /// <summary>
        /// The save-for-future option is offered only when arriving from the payment amount screen.
        /// Otherwise it is hidden and forced true. For the "PolicyOne" source system it is hidden
        /// in every case, compared case-insensitively, and keeps whatever value it had. The holder
        /// name is prefilled from the profile's owner name.
        /// </summary>
        private void Loaddata()
        {
            if (NavigationFromScreen.Equals("Payment Amount View"))
            {
                IsSavedForFutureReferenceVisible = true;
            }
            else
            {
                IsSavedForFutureReferenceVisible = false;
                IsSavedForFutureReference = true;
            }

            if ((_sessionStore.UserProfile?.PolicySourceSystem).ToLower().Equals("PolicyOne".ToLower()))
            {
                IsSavedForFutureReferenceVisible = false;
            }

            CardHolderName = _sessionStore.UserProfile.PolicyOwnerName;
        }

        /// <summary>
        /// Expects "MM/YYYY". For example, "07/2030" gives month 7 and year 2030. "07/30" gives
        /// year 30, which is below the current year and so invalid. Month and year are stored
        /// before the range checks, so invalid values remain in the properties. Empty input returns
        /// without changing the button state.
        /// </summary>
        private void ValidateCardExpiryDate()
        {
            try
            {
                if (string.IsNullOrEmpty(CardExpirationDate))
                {
                    return;
                }

                bool isInvalidDate = false;
                var expiryDateText = CardExpirationDate.Split('/');

                if (expiryDateText.Length != 2)
                {
                    isInvalidDate = true;
                }
                else
                {
                    // Convert.ToInt16 throws on non-numeric or out-of-range text. The catch below
                    // shows a banner but leaves the enable flag as it was.
                    var expirydate = Convert.ToInt16(expiryDateText.GetValue(0));
                    CardExpirationMonth = expirydate;
                    var expiryyear = Convert.ToInt16(expiryDateText.GetValue(1));
                    CardExpirationYear = expiryyear;
                    if (expirydate <= 0 || expirydate > 12)
                    {
                        isInvalidDate = true;
                    }
                    if (expiryyear < DateTime.Now.Year)
                    {
                        isInvalidDate = true;
                    }
                    else if (expiryyear == DateTime.Now.Year)
                    {
                        // A card expiring in the current month is accepted; only earlier months of
                        // this year fail.
                        if (expirydate < DateTime.Now.Month)
                        {
                            isInvalidDate = true;
                        }
                    }
                }

                if (isInvalidDate)
                {
                    ShowErrorBanner("Please provide valid credit card expiration date.", false);
                    IsEnableAddNewCardButton = false;
                }
                else
                {
                    ShouldShowError = false;
                    IsEnableAddNewCardButton = true;
                }
                // Raised explicitly because the getter also depends on other fields, and
                // SetProperty stays silent when the flag value is unchanged.
                RaisePropertyChanged(nameof(IsEnableAddNewCardButton));
                RaisePropertyChanged(nameof(OpacityValue));
            }
            catch (Exception)
            {
                ShowErrorBanner("Please provide valid credit card expiry date", false);
            }
        }

        /// <summary>
        /// Tokenizes the card with the source-system endpoint, then registers the token with the
        /// billing service. Most registration fields come from the tokenization response rather
        /// than the form; only IsSavedForFutureReference and PaymentCardUse are local. A null
        /// registration response leaves the user on this screen with no message.
        /// </summary>
        private async Task AddNewCard()
        {
            // When the base check reports no connection, nothing is sent and IsBusy is never set.
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            IsBusy = true;

            try
            {
                TokenizeCreditCardRequest request = new TokenizeCreditCardRequest();
                request.SessionId = SessionKey;
                request.ExpirationMonth = CardExpirationMonth;
                request.ExpirationYear = CardExpirationYear;
                request.CardNumber = CardUnmaskedNumber;
                request.CustomerName = CardHolderName;
                request.HolderZip = ZipCode;
                var sourceSystem = _sessionStore.UserProfile.PolicySourceSystem;
                var cardVerificationUrl = GetVerifiedCardUrlBySourceSystem(sourceSystem);
                var data = await _addCardRestApiClient.SaveTokenizeCreditCard(sourceSystem, cardVerificationUrl, request, _cancellationTokenSource.Token);
                if (data != null && data.Status.IsSuccessful)
                {
                    AddNewCardRequestModel cardRequestModel = new AddNewCardRequestModel();
                    cardRequestModel.PolicySummaryId = _sessionStore.UserProfile.PolicySummaryId;
                    cardRequestModel.CardNumber = data.ResponseData.LastFourDigits;
                    cardRequestModel.CardHolderName = data.ResponseData.CustomerName;
                    cardRequestModel.ExpiryMonth = data.ResponseData.CardExpirationMonth;
                    cardRequestModel.ExpiryYear = data.ResponseData.CardExpirationYear;
                    cardRequestModel.ZipCode = data.ResponseData.HolderZip;
                    cardRequestModel.IsSavedForFutureReference = IsSavedForFutureReference;
                    cardRequestModel.PaymentCardType = data.ResponseData.CardType;
                    cardRequestModel.PaymentCardUse = PaymentCardUse;
                    cardRequestModel.SessionId = data.ResponseData.SessionId;
                    cardRequestModel.TransactionDate = data.ResponseData.TransactionDate;
                    cardRequestModel.Token = data.ResponseData.TokenId;
                    var response = await _billingPaymentService.AddCreditDebitCard(cardRequestModel, _cancellationTokenSource.Token);
                    if (response != null)
                    {
                        // From the payment amount screen, the flow continues to
                        // ConfirmPaymentView. From anywhere else it goes back with
                        // NewCardAdded=true.
                        if (!string.IsNullOrEmpty(NavigationFromScreen) && NavigationFromScreen.Equals("Payment Amount View"))
                        {
                            NavigationParameters navigationattributes = new NavigationParameters();

                            NavigationFromScreen = "Add new card";
                            navigationattributes.Add("NavigationScreenName", NavigationFromScreen);
                            // Amount and card details are passed only when all four values are
                            // present. Otherwise ConfirmPaymentView receives just the screen name.
                            // "Number" is the masked display value.
                            if (response.PaymentOption != null && !string.IsNullOrEmpty(SelectedAmount)
                            && !string.IsNullOrEmpty(response.PaymentOption.CardType)
                            && !string.IsNullOrEmpty(response.PaymentOption.PaymentMappingId)
                            && !string.IsNullOrEmpty(CardNumber))
                            {
                                navigationattributes.Add("SelectedAmount", SelectedAmount);
                                navigationattributes.Add("Cardtype", response.PaymentOption.CardType);
                                navigationattributes.Add("PaymentMappingId", response.PaymentOption.PaymentMappingId);
                                navigationattributes.Add("Number", CardNumber);
                            }
                            await NavigationService.NavigateAsync("ConfirmPaymentView", navigationattributes);
                        }
                        else
                        {
                            var navigationParams = new NavigationParameters
                            {
                                { "NewCardAdded", true }
                            };
                            await NavigationService.GoBackAsync(navigationParams);
                        }
                    }
                }
                else
                {
                    ShowErrorBanner("Unable to add card. Please check your card details and try again.", false);
                }
            }
            catch (Exception ex)
            {
                // Unlike the session and verification errors, failures here keep the entered card
                // data.
                ShowErrorBanner(ex.Message, false);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Clearing sets both the displayed and the unmasked number, and the CardNumber setter then
        /// refreshes the button state.
        /// </summary>
        private void ShowErrorBanner(string errorMessage, bool clearCardNumber)
        {
            ShouldShowError = true;
            ErrorMessage = errorMessage;
            if (clearCardNumber)
            {
                CardNumber = CardUnmaskedNumber = string.Empty;
            }
        }

        /// <summary>
        /// The hardware back button asks for confirmation instead of leaving directly.
        /// </summary>
        protected override async Task OnBackPressed()
        {
            ShowCancelPopup();
        }
    }
}
