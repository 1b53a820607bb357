/*
 * Drives the bill payment amount screen. On arrival it reads the billing detail from the session
 * store and decides which of the current, minimum and custom amount options to show, and with what
 * labels. That choice depends on the policy's source system, its billing status and how the due
 * amount compares with the minimum, and most branches prefix the shown amounts with "$". When an
 * amount is picked, the same rules are applied again to validate it, setting the error text and
 * contact number the view binds to. A valid amount has its "$" removed and is passed to the
 * payment methods screen as a navigation parameter. LoadData must run before validation, because
 * validation reads the minimum and current amounts that LoadData prepares.
 */
using System.Globalization;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    public class BillPaymentAmountViewModel : BaseViewModel
    {
        private readonly IPhoneDialer _phoneDialer;
        private readonly ISessionStore _sessionStore;

        private string _policyNumbert;
        private string _minimumAmoutText;
        private string _minimumAmoutTextAutomation;
        private bool _isCurrentAmountVisible;
        private bool _isMinimumAmountVisible;
        private bool _isCustomAmountVisible;
        private string _navigationFromScreen;
        /// <summary>
        /// Minimum amount as displayed, usually with a "$" prefix after LoadData;
        /// ValidatePaymentAmount strips that prefix before parsing.
        /// </summary>
        private string _minimumAmount;
        private string _customAmount;
        private string _customAmountWithDollerSign;
        /// <summary>
        /// Due amount as displayed; because LoadData usually prefixes it with "$", numeric checks
        /// in ValidatePaymentAmount read the raw session value instead.
        /// </summary>
        private string _currentAmount;
        private string _customAmountMessage;
        private bool _isErroVisible;
        private string _customPaymentAmountError;
        private string _contactNumber;
        private string _contactNumberToSpeak;
        /// <summary>
        /// Starts true so the note shows by default; LoadData sets it false only for the two
        /// cancelled, non-PolicyCenter billing cases.
        /// </summary>
        private bool _isMessageNote = true;

        public DelegateCommand<string> GotoSelectCreditDebitCardViewCommand { get; private set; }
        public CustomCommand TryAgainMakePaymentCommand { get; private set; }
        public DelegateCommand<string> OpenDialerCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }


        public BillPaymentAmountViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IPhoneDialer phoneDialer,
            ISessionStore sessionStore)
            : base(navigationService, dialogService, logger)
        {
            Title = "Payment Amount View";

            _phoneDialer = phoneDialer;
            _sessionStore = sessionStore;

            // Command parameters arrive as strings from the view; the handler treats a null or
            // empty string as no selection and does nothing.
            GotoSelectCreditDebitCardViewCommand = new DelegateCommand<string>(async (amount) => { await GotoSelectCreditDebitCardView(amount); });
            TryAgainMakePaymentCommand = new CustomCommand(() => TryAgainMakePayment());
            ReturnToHomeCommand = new CustomCommand(async () => await ReturnToHome());
            OpenDialerCommand= new DelegateCommand<string>((string DialNumber) => OpenDialer(DialNumber));
        }

        private void OpenDialer(string dialNumber)
        {
            // The tap is recorded before dialing, so it is counted even when opening the dialer
            // fails.
            Analytics.TrackButtonTap("Dialog Contact Button", "", null, false);

            try
            {
                _phoneDialer.Open(dialNumber);
            }
            catch (Exception e)
            {
                // Any exception from the dialer is reported and not rethrown, so the command does
                // not propagate the failure to the page.
                Analytics.ReportException(e, true);
            }
        }

        private async Task GotoSelectCreditDebitCardView(string amount)
        {
            // Stops before any validation or analytics when the connection check returns true or
            // no amount was passed, so no error text changes in these cases.
            if (CheckAndAlertIfNoInternetConnection() || string.IsNullOrEmpty(amount))
            {
                return;
            }
            // ValidatePaymentAmount returns true when the amount is rejected, and it has already
            // set the error text and contact number for the view.
            if(ValidatePaymentAmount(amount))
            {
                return;
            }

            // Matching uses the exact display strings, which LoadData usually prefixes with "$".
            // For example, "$120.00" equal to a CurrentAmount of "$120.00" is tracked as
            // current_amount, while "120.00" without the sign falls through to custom_amount. The
            // minimum is tested first, so it wins when both hold the same string.
            if(amount.Equals(MinimumAmount))
            {
                Analytics.TrackButtonTap("min_amount", "pay", null, true);
            }
            else if(amount.Equals(CurrentAmount))
            {
                Analytics.TrackButtonTap("current_amount", "pay", null, true);
            }
            else
            {
                Analytics.TrackButtonTap("custom_amount", "pay", null, true);
            }

            if (!string.IsNullOrEmpty(amount))
            {
                // The "$" is removed only after the analytics comparison, so the value sent onward
                // is the bare number, e.g. "$60.50" becomes "60.50".
                amount = amount.Replace("$", "");
            }
           
            if (!IsErrorVisible)
            {
                if(!string.IsNullOrEmpty(amount))
                {
                    NavigationParameters parameters = new NavigationParameters();
                    // The amount goes as a string without "$", together with this screen's name as
                    // the navigation source.
                    parameters.Add("SelectedAmount", amount);
                    parameters.Add("NavigationScreenName", "Payment Amount View");
                    await NavigationService.NavigateAsync("PaymentMethodsView", parameters);
                }
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The source screen is recorded only when the key is present, otherwise the earlier
            // value stays; the data is reloaded on every arrival either way.
            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                NavigationFromScreen = parameters["NavigationScreenName"].ToString();
            }

            // Loading here rather than in the constructor picks up the session's billing detail
            // each time the page is navigated to.
            LoadData();
        }

        public string PolicyNumber
        {
            get { return _policyNumbert; }
            set
            {
                SetProperty(ref _policyNumbert, value);
            }
        }

        public string MinimumAmoutText
        {
            get { return _minimumAmoutText; }
            set
            {
                SetProperty(ref _minimumAmoutText, value);
            }
        }

        public string MinimumAmoutTextAutomation
        {
            get { return _minimumAmoutTextAutomation; }
            set
            {
                SetProperty(ref _minimumAmoutTextAutomation, value);
            }
        }

        public bool IsCurrentAmountVisible
        {
            get { return _isCurrentAmountVisible; }
            set
            {
                SetProperty(ref _isCurrentAmountVisible, value);
            }
        }

        public bool IsMinimumAmountVisible
        {
            get { return _isMinimumAmountVisible; }
            set
            {
                SetProperty(ref _isMinimumAmountVisible, value);
            }
        }

        public bool IsCustomAmountVisible
        {
            get { return _isCustomAmountVisible; }
            set
            {
                SetProperty(ref _isCustomAmountVisible, value);
            }
        }

        public string NavigationFromScreen
        {
            get { return _navigationFromScreen; }
            set { SetProperty(ref _navigationFromScreen, value); }
        }

        private void LoadData()
        {
            // Without a profile or billing detail nothing is set, so on a first load all three
            // options stay hidden and the amounts stay empty.
            if (_sessionStore.UserProfile == null || _sessionStore.UserProfile.BillingDetail == null)
            {
                return;
            }

            // An empty session value leaves the property as it was; amounts stay raw numeric
            // strings until a branch below adds "$".
            if (!string.IsNullOrEmpty(_sessionStore.UserProfile.BillingDetail.MinimumAmountToPay))
            {
                MinimumAmount = _sessionStore.UserProfile.BillingDetail.MinimumAmountToPay ;
            }

            if (!string.IsNullOrEmpty(_sessionStore.UserProfile.BillingDetail.CalculatedDueAmount))
            {
                CurrentAmount = _sessionStore.UserProfile.BillingDetail.CalculatedDueAmount;
            }

            // Branches are tested in order and the first match wins, so for PolicyCenter the
            // reinstatable status takes precedence over any amount comparison. Comparisons parse
            // with the invariant culture, so the stored strings must use '.' as the decimal
            // separator.
            if (_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && _sessionStore.UserProfile.PolicyBillingStatus == PolicyBillingStatus.PolicyIsCancalledButReInstatable)
            {
                // Billing System = PolicyCenter && policy is not in good standing and reinstateable
                IsCurrentAmountVisible = true;
                IsMinimumAmountVisible = false;
                IsCustomAmountVisible = false;
                // Only the current amount is offered as a choice, so only it is formatted.
                CurrentAmount = "$" + CurrentAmount;
            }
            else if (_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && !string.IsNullOrEmpty(CurrentAmount) && !string.IsNullOrEmpty(MinimumAmount) && double.Parse(CurrentAmount, CultureInfo.InvariantCulture) > double.Parse(MinimumAmount, CultureInfo.InvariantCulture))
            {
                // Billing System = PolicyCenter && Current Amount >  Minimum Amount
                IsCurrentAmountVisible = true;
                // Example: due "120.00" and minimum "50.00" reach this branch (120 > 50), and the
                // options show as "$120.00" and "$50.00".
                IsMinimumAmountVisible = true;
                IsCustomAmountVisible = true;

                CurrentAmount = "$" + CurrentAmount;
                MinimumAmount = "$" + MinimumAmount;

                MinimumAmoutText = "Minimum Amount";
                MinimumAmoutTextAutomation = "Minimum Amount Is Clickable";
            }
            else if (_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && !string.IsNullOrEmpty(MinimumAmount) && !string.IsNullOrEmpty(CurrentAmount) && double.Parse(MinimumAmount, CultureInfo.InvariantCulture) >= double.Parse(CurrentAmount, CultureInfo.InvariantCulture))
            {
                // Billing System = PolicyCenter && Minimum Amoutn >= Current Amount
                IsCurrentAmountVisible = true;
                // Example: minimum "150.00" and due "120.00" land here; only the due amount is a
                // fixed choice, and validation then requires a custom amount of at least the due
                // amount.
                IsMinimumAmountVisible = false;
                IsCustomAmountVisible = true;

                CurrentAmount = "$" + CurrentAmount;

            }
            else if (!_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && _sessionStore.UserProfile.PolicyBillingStatus == PolicyBillingStatus.PolicyIsCancalledAndNotReInstatableWithPendingDueAmount)
            {
                // The minimum slot is relabelled and filled from CurrentAmount, so it offers the
                // full due amount as the outstanding balance; validation later checks this label
                // to pick its error wording.
                MinimumAmoutText = "Outstanding Balance";
                MinimumAmoutTextAutomation = "Outstanding Balance Is Clickable";
                IsCurrentAmountVisible = false;
                IsMinimumAmountVisible = true;
                IsCustomAmountVisible = true;
                MinimumAmount = "$" + CurrentAmount;
                IsMessageNote = false;
            }
            else if (!_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && !string.IsNullOrEmpty(CurrentAmount) && !string.IsNullOrEmpty(MinimumAmount) && double.Parse(CurrentAmount, CultureInfo.InvariantCulture) == double.Parse(MinimumAmount, CultureInfo.InvariantCulture))
            {
                // Billing System = BilllingCenter && Current Amount = Minimum Amount 
                IsCurrentAmountVisible = false;
                // With equal amounts the minimum slot alone carries the due amount, e.g. both
                // "75.00" give a single "$75.00" option.
                IsMinimumAmountVisible = true;
                IsCustomAmountVisible = true;

                MinimumAmoutText = "Minimum Amount";
                MinimumAmoutTextAutomation = "Minimum Amount Is Clickable";
                MinimumAmount = "$" + CurrentAmount;

            }
            else if(!_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && _sessionStore.UserProfile.PolicyBillingStatus == PolicyBillingStatus.PolicyIsCancalledAndNotReInstatable)
            {
                // This branch sets no label and adds no "$", so MinimumAmoutText and both amounts
                // keep whatever they already held.
                IsMessageNote = false;
                IsMinimumAmountVisible = true;
                IsCustomAmountVisible = true;
            }
            else
            {
                // Reached by non-PolicyCenter policies whose amounts differ or are missing, and by
                // PolicyCenter policies that are not reinstatable and lack one of the amounts.
                MinimumAmoutText = "Minimum Amount";
                MinimumAmoutTextAutomation = "Minimum Amount Is Clickable";
                IsCurrentAmountVisible = true;
                IsMinimumAmountVisible = true;
                IsCustomAmountVisible = true;

                MinimumAmount = "$" + MinimumAmount;
                CurrentAmount = "$" + CurrentAmount;
            }
            // Set after the branch chain, so every branch gets it once a profile with billing
            // detail exists.
            CustomAmountMessage = "Custom amount must be greater than the amount due.";
        }

        public bool IsMessageNote
        {
            get { return _isMessageNote; }
            set { SetProperty(ref _isMessageNote, value); }
        }

        public string MinimumAmount
        {
            get { return _minimumAmount; }
            set
            {
                SetProperty(ref _minimumAmount, value);
            }
        }
        
        public string CustomAmount
        {
            get { return _customAmount; }
            set
            {
                SetProperty(ref _customAmount, value);
                // IsCurrencyVisible and CustomAmountAutomation are computed from CustomAmount, so
                // their change notifications are raised here by hand.
                RaisePropertyChanged("IsCurrencyVisible");
                RaisePropertyChanged("CustomAmountAutomation");
            }
        }
        public string CustomAmountWithDollerSign
        {
            get { return _customAmountWithDollerSign; }
            set
            {
                // Removes every "$" and then adds one in front, so CustomAmount holds the bare
                // number; e.g. "$$45" and "45" both give CustomAmount "45" and a stored "$45".
                string amount = value.Replace("$", "");
                CustomAmount = amount;
                amount = "$" + amount;
                SetProperty(ref _customAmountWithDollerSign, amount);
            }
        }

        public string CustomAmountAutomation
        {
            // Reads as e.g. "45 dollars"; it is refreshed through the CustomAmount setter.
            get { return CustomAmount + " dollars"; }
        }
        public string CurrentAmount
        {
            get { return _currentAmount; }
            set
            {
                SetProperty(ref _currentAmount, value);
            }
        }
        public string CustomAmountMessage
        {
            get { return _customAmountMessage; }
            set
            {
                SetProperty(ref _customAmountMessage, value);
            }
        }

        /// <summary>
        /// Whitespace-only input counts as empty, so the currency sign is hidden until a visible
        /// character is typed.
        /// </summary>
        public bool IsCurrencyVisible => !string.IsNullOrWhiteSpace(CustomAmount);

        public bool IsErrorVisible
        {
            get { return _isErroVisible; }
            set { SetProperty(ref _isErroVisible, value); }
        }

        private bool ValidatePaymentAmount(string amount)
        {
            // TryParse leaves amountValue at 0 for text it cannot parse, so such input falls into
            // the first branch with the greater-than-$0 message.
            amount = amount.Replace("$", "");
            double.TryParse(amount, out double amountValue);

            // Minimum with any "$" from LoadData removed, for numeric comparison; a null minimum
            // becomes an empty string.
            string MinimumAmountValue = (MinimumAmount ?? string.Empty).Replace("$", "");
            // The zero check comes first for every source system, so e.g. "$0" or "-5" is rejected
            // before any threshold is consulted.
            if (amountValue <= 0)
            {
                IsErrorVisible = true;
                CustomPaymentAmountError = "You must have a payment amount greater than $0";
                ContactNumber = string.Empty;
                ContactNumberToSpeak = string.Empty;
            }
            else if (_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && !string.IsNullOrEmpty(MinimumAmount) && !string.IsNullOrEmpty(CurrentAmount) && double.Parse(MinimumAmountValue, CultureInfo.InvariantCulture) >= double.Parse(_sessionStore.UserProfile.BillingDetail.CalculatedDueAmount, CultureInfo.InvariantCulture))
            {
                // Here the minimum is at least the due amount, so the raw due amount from the
                // session is the floor; e.g. minimum 150 and due 120 accept 120 or more and reject
                // 100.
                if (amountValue > 0 && amountValue >= double.Parse(_sessionStore.UserProfile.BillingDetail.CalculatedDueAmount, CultureInfo.InvariantCulture))
                {
                    IsErrorVisible = false;
                    CustomPaymentAmountError = string.Empty;
                    ContactNumber = string.Empty;
                    ContactNumberToSpeak = string.Empty;
                }
                else
                {
                    IsErrorVisible = true;
                    CustomPaymentAmountError = "The amount entered must be greater than the current amount due. If you have any questions, please call us at ";
                    // The message ends with "call us at ", and CustomPaymentAmountErrorAutomation
                    // appends the speakable number; success paths clear both numbers again.
                    ContactNumber = AppResources.Phone_Number_Value;
                    ContactNumberToSpeak = AppResources.Phone_Number_To_Speak;

                    MinimumAmoutText = "Minimum Amount";
                    MinimumAmoutTextAutomation = "Minimum Amount Is Clickable";
                }
            }
            else if (_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && !string.IsNullOrEmpty(CurrentAmount) && !string.IsNullOrEmpty(MinimumAmount) && double.Parse(_sessionStore.UserProfile.BillingDetail.CalculatedDueAmount, CultureInfo.InvariantCulture) > double.Parse(MinimumAmountValue, CultureInfo.InvariantCulture))
            {
                // The due amount exceeds the minimum, so the minimum is the floor: with due 120
                // and minimum 50, an amount of 50 passes because equality is accepted, while 30 is
                // rejected.
                if (amountValue > 0 && amountValue >= double.Parse(MinimumAmountValue, CultureInfo.InvariantCulture))
                {
                    IsErrorVisible = false;
                    CustomPaymentAmountError = string.Empty;
                    ContactNumber = string.Empty;
                    ContactNumberToSpeak = string.Empty;
                }
                else
                {
                    IsErrorVisible = true;
                    CustomPaymentAmountError = "The amount entered must be greater than the minimum amount due. If you have any questions, please call us at ";
                    ContactNumber = AppResources.Phone_Number_Value;
                    ContactNumberToSpeak = AppResources.Phone_Number_To_Speak;

                    MinimumAmoutText = "Minimum Amount";
                    MinimumAmoutTextAutomation = "Minimum Amount Is Clickable";
                }
            }
            else if (_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && _sessionStore.UserProfile.PolicyBillingStatus == PolicyBillingStatus.PolicyIsCancalledButReInstatable)
            {
                // Reached only when a PolicyCenter policy lacks the minimum or current amount,
                // since any two ordinary numbers satisfy one of the two comparisons above; a
                // positive amount is then accepted.
                IsErrorVisible = false;
                CustomPaymentAmountError = string.Empty;
                ContactNumber = string.Empty;
                ContactNumberToSpeak = string.Empty;
            }
            else if (!_sessionStore.UserProfile.PolicySourceSystem.Equals("PolicyCenter") && amountValue > 0 && (string.IsNullOrEmpty(MinimumAmountValue) || amountValue >= double.Parse(MinimumAmountValue, CultureInfo.InvariantCulture)))
            {
                // Non-PolicyCenter policies accept any positive amount when no minimum is known,
                // otherwise one at least the minimum; e.g. "$40.00" strips to 40, so 40 passes and
                // 39.99 goes to the error branch.
                IsErrorVisible = false;
                CustomPaymentAmountError = string.Empty;
                ContactNumber = string.Empty;
                ContactNumberToSpeak = string.Empty;
            }
            else
            {
                IsErrorVisible = true;
                // The wording follows the label LoadData chose, so the outstanding-balance case
                // gets its own message.
                CustomPaymentAmountError = MinimumAmoutText == "Outstanding Balance" ?
                    "The amount entered must be greater than the outstanding balance due. If you have any questions, please call us at " :
                    "The amount entered must be greater than the minimum amount due. If you have any questions, please call us at ";
                ContactNumber = AppResources.Phone_Number_Value;
                ContactNumberToSpeak = AppResources.Phone_Number_To_Speak;
            }

            // The result mirrors IsErrorVisible, so true means rejected.
            return IsErrorVisible;
        }
        public string CustomPaymentAmountError
        {
            get { return _customPaymentAmountError; }
            set
            {
                SetProperty(ref _customPaymentAmountError, value);
                RaisePropertyChanged("CustomPaymentAmountErrorAutomation");
            }
        }
        public string ContactNumber
        {
            get { return _contactNumber; }
            set
            {
                SetProperty(ref _contactNumber, value);
                RaisePropertyChanged("CustomPaymentAmountErrorAutomation");
            }
        }
        public string ContactNumberToSpeak
        {
            get { return _contactNumberToSpeak; }
            set
            {
                SetProperty(ref _contactNumberToSpeak, value);
                RaisePropertyChanged("CustomPaymentAmountErrorAutomation");
            }
        }

        public string CustomPaymentAmountErrorAutomation
        {
            get
            {
                // Combines the message with the speakable number rather than the displayed one;
                // the CustomPaymentAmountError, ContactNumber and ContactNumberToSpeak setters
                // each raise this property's change.
                return CustomPaymentAmountError + ContactNumberToSpeak; 
            }
        }
        private void TryAgainMakePayment()
        {
            // Only logs; no state changes and no navigation happens.
            Logger.Log("Try again...", null);
        }

        private async Task ReturnToHome()
        {
            // The event is published before the navigation to the root page is awaited, so it goes
            // out even if that navigation fails.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }
    }
}
