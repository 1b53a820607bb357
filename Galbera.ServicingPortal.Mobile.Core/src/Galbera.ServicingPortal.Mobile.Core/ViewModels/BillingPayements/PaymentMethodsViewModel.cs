/*
 * Lets the user go on to either a card screen or a checking-account screen, and carries the
 * navigation context forward. OnNavigatedTo reads the caller's screen name and an optional amount.
 * LoadData then uses the caller and the profile's billing detail to decide which options are
 * visible and which heading to show. Both commands check connectivity, then push the next screen
 * with the same screen name and, when it is present, the amount, so later screens can tell where
 * the flow began.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    public class PaymentMethodsViewModel: BaseViewModel
    {
        private readonly ISessionStore _sessionStore;
        private string _navigationFromScreen;
        private string _selectedAmount;
        public CustomCommand GotoSelectCreditDebitCardViewCommand { get; private set; }

        public CustomCommand GotoCheckingAccountViewCommand { get; private set; }
        private bool _isCardVisible = true;
        private bool _isAccountVisible = true;
        /// <summary>
        /// Row height for the checking-account option. LoadData drops it to 0 when that option is
        /// hidden, and nothing here sets it back to 1.
        /// </summary>
        private int _inputHeight = 1;
        /// <summary>
        /// Stays empty until LoadData sets a heading, and also stays empty when LoadData fails
        /// before reaching that step.
        /// </summary>
        private string _paymentMethodLabelText = String.Empty;

        public PaymentMethodsViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            ISessionStore sessionStore): base(navigationService, dialogService, logger)
        {
            _sessionStore = sessionStore;
            GotoSelectCreditDebitCardViewCommand = new CustomCommand(async () => await GotoSelectCreditDebitCardScreen());
            GotoCheckingAccountViewCommand = new CustomCommand(async () => await GotoCheckingAccountView());
            Title = "Payment Methods View";
        }

        private void LoadData()
        {
            try
            {
                // Visibility is recomputed only when the caller is "Payment Amount View" and
                // billing detail is present; other callers keep the defaults of true. The
                // null-conditional guards a missing profile. Because of &&, Equals runs only when
                // billing detail exists, so a null screen name in that case throws, is caught
                // below and leaves the heading empty.
                if ((_sessionStore.UserProfile?.BillingDetail != null) && NavigationFromScreen.Equals("Payment Amount View"))
                {
                    // The billing flags are negative, so each one is inverted: IsNoCc true hides
                    // the card option, and IsNoCardAccount true hides the checking-account option.
                    IsCardVisible = !_sessionStore.UserProfile.BillingDetail.IsNoCc;
                    IsAccountVisible = !_sessionStore.UserProfile.BillingDetail.IsNoCardAccount;
                    if (!IsAccountVisible)
                    {
                        InputHeight = 0;
                    }
                }

                // The == comparison lets a null screen name fall through to the "Payment Methods"
                // heading without throwing.
                if ((NavigationFromScreen == "My Profile")|| NavigationFromScreen=="BillingPaymentsView")
                {
                    PaymentMethodLabelText = "Edit Payment Method";
                }
                else
                {
                    PaymentMethodLabelText = "Payment Methods";
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported to analytics; the user sees no alert, and the flags
                // keep the values they had reached.
                Analytics.ReportException(ex, true);
            }
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Both keys are optional, and a missing key leaves the earlier property value in
            // place. LoadData runs even when parameters is null.
            base.OnNavigatedTo(parameters);
            if (parameters != null)
            { 
                if (parameters.ContainsKey("NavigationScreenName"))
                {
                    NavigationFromScreen = parameters["NavigationScreenName"].ToString();
                }
                if (parameters.ContainsKey("SelectedAmount"))
                {
                    SelectedAmount = parameters["SelectedAmount"].ToString();
                }
            }

            LoadData();
        }

        public bool IsCardVisible
        {
            get
            {
                return this._isCardVisible;
            }
            set
            {
                this.SetProperty(ref this._isCardVisible, value, nameof(this.IsCardVisible));
            }
        }

        public bool IsAccountVisible
        {
            get
            {
                return this._isAccountVisible;
            }
            set
            {
                this.SetProperty(ref this._isAccountVisible, value, nameof(this.IsAccountVisible));
            }
        }

        public int InputHeight
        {
            get
            {
                return _inputHeight;
            }
            set
            {
                this.SetProperty(ref this._inputHeight, value, nameof(this.InputHeight));
            }
        }

        public string NavigationFromScreen
        {
            get
            {
                return this._navigationFromScreen;
            }

            set
            {
                this.SetProperty(ref this._navigationFromScreen, value, nameof(this.NavigationFromScreen));
            }
        }

        public string SelectedAmount
        {
            get
            {
                return this._selectedAmount;
            }

            set
            {
                this.SetProperty(ref this._selectedAmount, value, nameof(this.SelectedAmount));
            }
        }

        public string PaymentMethodLabelText
        {
            get
            {
                return _paymentMethodLabelText;
            }

            set
            {
                this.SetProperty(ref this._paymentMethodLabelText, value, nameof(this.PaymentMethodLabelText));
            }
        }

        private async Task GotoCheckingAccountView()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            NavigationParameters param = new NavigationParameters();
            param.Add("NavigationScreenName", this.NavigationFromScreen);
            // A null or empty amount is left out, so the next screen finds no SelectedAmount key
            // at all. NavigationScreenName is always added, even when it is null.
            if (!string.IsNullOrEmpty(SelectedAmount))
            {
                param.Add("SelectedAmount", this.SelectedAmount);
            }

            await NavigationService.NavigateAsync("CheckingAccountView", param);
        }

        private async Task GotoSelectCreditDebitCardScreen()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            NavigationParameters param = new NavigationParameters();
            param.Add("NavigationScreenName", this.NavigationFromScreen);
            // Same forwarding rule as the checking-account route; only the destination differs.
            if (!string.IsNullOrEmpty(SelectedAmount))
            {
                param.Add("SelectedAmount", this.SelectedAmount);
            }

            await NavigationService.NavigateAsync("SelectCardView", param);
        }
    }
}
