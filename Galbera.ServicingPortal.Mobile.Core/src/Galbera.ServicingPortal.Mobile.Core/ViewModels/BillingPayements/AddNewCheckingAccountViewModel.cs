/*
 * Collects a policy owner's name, account number and routing number for a new checking account,
 * looks up the routing number's financial institution, then validates and saves the account
 * through the billing payment service. OnNavigatedTo reads the incoming parameters and LoadData
 * uses them to choose between the payment flow and the plain add flow. The institution lookup
 * fills FinancialInstitutionName, which gates IsEnableAddNewCardButton and OpacityValue together
 * with the three inputs. Saving runs an ACH check with a small retry limit, and on success it
 * either goes on to payment confirmation or returns to the previous page. Both service calls use
 * the token of a cancellation source that is created on construction and on appearing, and cleared
 * on disappearing.
 */
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    public class AddNewCheckingAccountViewModel : BaseViewModel
    {
        #region Instance variables and constants

        /// <summary>
        /// Counts failed ACH validations. SaveNewAccount validates only while the count is 0 or 1.
        /// After a first failure it is 1 and a retry is allowed; after a second failure it is 2,
        /// and the third tap shows the call-for-assistance dialog without calling the service. As a
        /// plain field, changes raise no notification.
        /// </summary>
        public int achValidationCount;
        private readonly IBillingPaymentService _billingPaymentService;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Shared by GetFinancialInsitution and SaveNewAccount for their service calls; it is null
        /// between OnDisappearing and the next OnAppearing.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #endregion Instance variables and constants

        #region Properties

        public CustomCommand SaveNewAccountCommand { get; private set; }
        public CustomCommand GetFinanCialInsitutionCommand { get; private set; }
        #endregion

        #region Constructor

        public AddNewCheckingAccountViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IBillingPaymentService billingPaymentService, ISessionStore sessionStore) : base(navigationService, dialogService, logger)
        {
            Title = "Add New Checking Card View";
            _billingPaymentService = billingPaymentService;
            _sessionStore = sessionStore;

            // Each command awaits a method that catches its own exceptions and resets IsBusy in a
            // finally block.
            SaveNewAccountCommand = new CustomCommand(async () => { await SaveNewAccount(); });
            GetFinanCialInsitutionCommand = new CustomCommand(async () => { await GetFinancialInsitution(); });
            // OkAction navigates back. ShowCancelPopup passes it under the "cancelAction" key, the
            // button labelled Go_Back.
            OkAction = async () => { await GoBackToPreviousScreen(); };
            // The field always starts null, so the constructor always creates a source here.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Raised when [appearing].
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            // A new source is created only when OnDisappearing has cleared the previous one.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Raised when [disappearing].
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Dropping the reference makes the next OnAppearing build a fresh source.
            _cancellationTokenSource = null;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// To The Validate Financial And Get Associated Name.
        /// </summary>
        /// <returns></returns>
        private async Task GetFinancialInsitution()
        {
            IsBusy = true;
            try
            {
                // An empty routing number skips the lookup, so the previous institution name and
                // error state stay as they were; a null lookup result does the same.
                if (!string.IsNullOrEmpty(RoutingNumber))
                {
                    var routingInsitution = await _billingPaymentService.GetFinancialInstitution(RoutingNumber, _cancellationTokenSource.Token);
                    if (routingInsitution != null)
                    {
                        if (routingInsitution.IsValid && !string.IsNullOrEmpty(routingInsitution.Name))
                        {
                            // A non-empty name makes ShowFinancialInstitution true and lets the
                            // save button enable once the other three fields are filled.
                            FinancialInstitutionName = $"Financial institution: {routingInsitution.Name}";
                            ShouldShowError = false;
                        }
                        else
                        {
                            // Clearing the name hides the institution and disables saving. For
                            // example, an invalid routing number makes IsEnableAddNewCardButton
                            // false and OpacityValue 0.5.
                            FinancialInstitutionName = string.Empty;
                            //InValid Financial Institution
                            ShouldShowError = true;
                            ErrorMessage = "Invalid routing number entered";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a cancelled token, is shown to the user and reported, and
                // the page stays open.
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// To Navigate To Previous Screens
        /// </summary>
        private async Task GoBackToPreviousScreen()
        {
            var navigationParams = new NavigationParameters();
            // The value is the string "False", not a bool, so the receiving page must read it as
            // text.
            navigationParams.Add("NavigationBack", "False");

            await NavigationService.GoBackAsync(navigationParams);
        }

        private string _routingABANumberPlaceHolder;
        public string RoutingABANumberPlaceHolder
        {
            get { return _routingABANumberPlaceHolder; }
            set
            {
                SetProperty(ref _routingABANumberPlaceHolder, value);
            }
        }

        private bool _shouldShowError;
        //Used and Bind To Validation Error Message
        public bool ShouldShowError
        {
            get { return _shouldShowError; }
            set
            {
                SetProperty(ref _shouldShowError, value);
            }
        }

        private string _selectedAmount;
        /// <summary>
        /// Hold Bill Amount value
        /// </summary>
        public string SelectedAmount
        {
            get { return _selectedAmount; }
            set
            {
                SetProperty(ref _selectedAmount, value);
            }
        }

        private string _errorMessage;
        /// <summary>
        /// To Set And Get Error Message.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                SetProperty(ref _errorMessage, value);
            }
        }
        /// <summary>
        /// To Check Any Input Parameter Was Passed From Previous Screen And Notify The Properties.
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                // Values arrive as objects and are stored via ToString. NavigationFromScreen later
                // selects the payment or plain flow in both LoadData and SaveNewAccount.
                NavigationFromScreen = parameters["NavigationScreenName"].ToString();
            }
            if (parameters != null && parameters.ContainsKey("SelectedAmount"))
            {
                SelectedAmount = parameters["SelectedAmount"].ToString();
            }
            // Runs on every navigation to this page, including returns from later pages, so Name
            // is reset to the policy owner's name each time.
            LoadData();
        }

        /// <summary>
        /// To Load Intial Data To View.
        /// </summary>
        private void LoadData()
        {
            // Only the exact, case-sensitive text "Payment Amount View" selects the payment flow.
            if (!string.IsNullOrEmpty(NavigationFromScreen) && NavigationFromScreen.Equals("Payment Amount View"))
            {
                IsSavedForFutureReferenceVisible = true;
            }
            else
            {
                // Outside the payment flow the save-for-future switch is hidden and forced on, so
                // the saved account is kept for future use.
                IsSavedForFutureReferenceVisible = false;
                IsSavedForFutureReference = true;
            }
            // Requires _sessionStore.UserProfile to be set before this page is shown.
            Name = _sessionStore.UserProfile.PolicyOwnerName;
            RoutingABANumberPlaceHolder = "Routing (ABA) Number";
        }
        private bool _isSavedForFutureReferenceVisible;
        public bool IsSavedForFutureReferenceVisible
        {
            get { return _isSavedForFutureReferenceVisible; }
            set
            {
                SetProperty(ref _isSavedForFutureReferenceVisible, value);
            }
        }

        private bool _isSavedForFutureReference;
        public bool IsSavedForFutureReference
        {
            get { return _isSavedForFutureReference; }
            set
            {
                SetProperty(ref _isSavedForFutureReference, value);
            }
        }

        private string _navigationFromScreen;
        public string NavigationFromScreen
        {
            get { return _navigationFromScreen; }
            set
            {
                SetProperty(ref _navigationFromScreen, value);
            }
        }

        /// <summary>
        /// To Save New Checking Account In Back End.
        /// </summary>
        private async Task SaveNewAccount()
        {
            //Check Wether Internet Connection Is Available, Only If It's Not Show PopUp.
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
            IsBusy = true;
            try
            {
                // The ACH limit is checked before any service call; see achValidationCount.
                if (achValidationCount <= 1)
                {
                    // The validation call is synchronous. A null result is treated the same as a
                    // valid account.
                    var achResult = _billingPaymentService.AchValidation(Name, AccountNumber, RoutingNumber);
                    if (achResult == null || achResult.isValidAccount)
                    {

                        // The account is saved against the session's PolicySummaryId, using
                        // IsSavedForFutureReference as chosen or as forced by LoadData.
                        var newCheckingModel = await _billingPaymentService.SaveCheckingAccount(_sessionStore.UserProfile.PolicySummaryId, Name, AccountNumber, RoutingNumber, IsSavedForFutureReference, _cancellationTokenSource.Token);

                        // A null save result leaves the user on this page with no message.
                        if (newCheckingModel != null)
                        {
                            if (!string.IsNullOrEmpty(NavigationFromScreen) && NavigationFromScreen.Equals("Payment Amount View"))
                            {
                                var navigationParams = new NavigationParameters();
                                // The outgoing screen name is replaced with this page's name so
                                // the confirmation page can tell where it came from.
                                NavigationFromScreen = "Add New Checking Card View";
                                navigationParams.Add("NavigationScreenName", NavigationFromScreen);
                                // Payment details are added only when all four values are present.
                                // The masked number takes the last four characters, so
                                // AccountNumber needs at least four. For example, "123456789"
                                // gives "Account ending in 6789".
                                if (newCheckingModel.PaymentOption != null && !string.IsNullOrEmpty(SelectedAmount) && !string.IsNullOrEmpty(newCheckingModel.PaymentOption.PaymentMappingId) && !string.IsNullOrEmpty(AccountNumber))
                                {
                                    navigationParams.Add("SelectedAmount", SelectedAmount);
                                    navigationParams.Add("PaymentMappingId", newCheckingModel.PaymentOption.PaymentMappingId);
                                    navigationParams.Add("Number", $"Account ending in {AccountNumber.Substring(AccountNumber.Length - 4)}");
                                }

                                await NavigationService.NavigateAsync("ConfirmPaymentViaCheckingAccountView", navigationParams);
                                return;
                            }
                            // In the plain flow the previous page gets NewCheckingAccountAdded =
                            // true, so it can react to the new account.
                            var navigationBackParams = new NavigationParameters();
                            navigationBackParams.Add("NewCheckingAccountAdded", true);
                            await NavigationService.GoBackAsync(navigationBackParams);
                            return;
                        }
                    }
                    else
                    {
                        // The count goes up before the dialog, which shows the service's
                        // customerMessage for this failure.
                        achValidationCount++;
                        DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                        {
                            { "title",AppResources.Checking_Account},
                            { "message", achResult.customerMessage},
                            {"okButton","Ok" },
                        });
                    }
                }
                else
                {
                    // Reached on the third and later attempts after two ACH failures, without
                    // calling the service again.
                    DialogService.ShowDialog("DialogWithOneButtonView", new DialogParameters
                        {
                            { "title",AppResources.Checking_Account},
                            { "message", "We are unable to validate your checking account, please call 1-800-555-0100 for assistance."},
                            {"okButton","Ok" },
                        });
                    return;
                }
               
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
                // The button state and opacity are computed properties with no backing fields, so
                // each input setter must raise their change events itself.
                RaisePropertyChanged("IsEnableAddNewCardButton");
                RaisePropertyChanged("OpacityValue");
            }
        }

        private string _accountNumber;
        public string AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                SetProperty(ref _accountNumber, value);
                RaisePropertyChanged("IsEnableAddNewCardButton");
                RaisePropertyChanged("OpacityValue");
            }
        }

        private string _routingNumber;
        public string RoutingNumber
        {
            get { return _routingNumber; }
            set
            {
                SetProperty(ref _routingNumber, value);
                RaisePropertyChanged("IsEnableAddNewCardButton");
                RaisePropertyChanged("OpacityValue");
            }
        }

        /// <summary>
        /// True only when all four strings are non-whitespace. FinancialInstitutionName is set only
        /// by a successful lookup, so the lookup must succeed before saving.
        /// </summary>
        public bool IsEnableAddNewCardButton
        {
            get
            {
                return (!string.IsNullOrWhiteSpace(AccountNumber)  &&
                        !string.IsNullOrWhiteSpace(Name) &&
                        !string.IsNullOrWhiteSpace(RoutingNumber)&&
                        !string.IsNullOrWhiteSpace(FinancialInstitutionName));
            }
        }

        public bool ShowFinancialInstitution
        {
            get { return !string.IsNullOrWhiteSpace(FinancialInstitutionName); }
        }

        private string _financialInstitutionName;
        public string FinancialInstitutionName
        {
            get { return _financialInstitutionName; }
            set
            {
                SetProperty(ref _financialInstitutionName, value);
                RaisePropertyChanged("ShowFinancialInstitution");
                RaisePropertyChanged("IsEnableAddNewCardButton");
                RaisePropertyChanged("OpacityValue");
            }
        }

        /// <summary>
        /// Half opacity marks the add button as disabled, and full opacity marks it as enabled.
        /// </summary>
        public double OpacityValue { get { return IsEnableAddNewCardButton == false ? 0.5 : 1; } }
        #endregion

        /// <summary>
        /// Replaces default back navigation with a confirmation dialog. The method has no await, so
        /// it completes synchronously.
        /// </summary>
        protected override async Task OnBackPressed()
        {
            ShowCancelPopup();
        }

        private System.Action _CancelAction;
        public System.Action CancelAction
        {
            get { return _CancelAction; }
            set
            {
                SetProperty(ref _CancelAction, value);
            }
        }

        private System.Action _okAction;
        public System.Action OkAction
        {
            get { return _okAction; }
            set
            {
                SetProperty(ref _okAction, value);
            }
        }

        private void ShowCancelPopup()
        {
            // The keys pair opposite-sounding members. The Go_Back button runs OkAction, which
            // leaves the page, and the Policy_Cancel button runs CancelAction.
            DialogService.ShowDialog("DialogView", new DialogParameters
            {
                { "title", AppResources.Are_you_sure},
                { "message", AppResources.Cancel_Message},
                {"cancelButton",AppResources.Go_Back },
                {"okButton",AppResources.Policy_Cancel },
                {"cancelAction", OkAction},
                {"okAction", CancelAction },
            });
        }
    }
}
