/*
 * Backs a Xamarin.Forms screen that lists the user's checking accounts for bill payment. It
 * fetches payment methods from the billing service, keeps only the checking accounts, reformats
 * their numbers and sets the view's labels, list height and edit state. OnNavigatedTo records the
 * calling screen and the amount, then starts the load without awaiting it, and the _isDirty flag
 * decides whether that load runs. The calling screen decides whether tapping an account goes on to
 * payment confirmation or the list is shown for editing and deletion. Service calls share one
 * cancellation token source, which is dropped on disappearing and recreated on appearing.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    public class CheckingAccountViewModel : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Backing field for GotoConfirmPaymentViewCommand. It is assigned in UpdateUI only when
        /// the list is not opened for editing, so it can stay null.
        /// </summary>
        private DelegateCommand<object> _gotToConfirmPaymentViewCommad;
        private readonly IBillingPaymentService _billingPaymentService;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Supplies the token for every billing service call here. OnDisappearing sets it to null
        /// and OnAppearing creates a new one, so a call made between those two events has no source
        /// to read.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Gates LoadPaymentMethods. It starts true so the first navigation loads, is cleared in
        /// that method's finally block after any attempt, and is set again only by a
        /// NewCheckingAccountAdded navigation parameter.
        /// </summary>
        bool _isDirty;
        #endregion
        #region Constructors
        /// <summary>
        /// Builds the commands once. GotoConfirmPaymentViewCommand is left out here because
        /// UpdateUI creates it, and only for payment flows.
        /// </summary>
        public CheckingAccountViewModel(
             INavigationService navigationService,
             IDialogService dialogService,
             ILogger logger,
             IBillingPaymentService billingPaymentService,
             ISessionStore sessionStore
            ) : base(navigationService, dialogService, logger)
        {
            _billingPaymentService = billingPaymentService;
            _sessionStore = sessionStore;

            AddNewCheckingAccountCommand = new CustomCommand(async () => await GotoAddNewCheckingAccountView());
            EditCreditDebitCardsCommand = new CustomCommand(() => EnableDeleteButton());
            DeleteCardCommand = new MvvmHelpers.Commands.Command<PaymentMethodsModel>(async (x) => await DeleteCard(x));
            TryAgainCheckingAccountDataCommand = new CustomCommand(() => TryAgainCheckingAccountData());
            ReturnToHomeCommand = new CustomCommand(async () => await ReturnToHome());

            Title = "Checking Account View";
            _isDirty = true;
            // The field is always null at this point, so this check always creates the first token
            // source.
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }
        public override void OnAppearing()
        {
            base.OnAppearing();
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }
        /// <summary>
        /// Drops the reference without cancelling it; OnAppearing will supply a fresh source before
        /// the screen is used again.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _cancellationTokenSource = null;
        }
        #endregion
        #region Private Method(s)
        /// <summary>
        /// Retry is skipped while offline. Because LoadPaymentMethods returns early once _isDirty
        /// is false, this only refetches while the flag is still set.
        /// </summary>
        private void TryAgainCheckingAccountData()
        {
            if (IsOffline)
            {
                return;
            }

            LoadPaymentMethods().SafeFireAndForget();
        }
        private async Task ReturnToHome()
        {
            // The home-tab event is published before popping to the root, so subscribers can
            // switch tabs as part of the same navigation.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }
        #endregion
        #region Public Properties
        private bool _isEditMode;
        public bool IsEditMode
        {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }
        private string _accountLabelText;
        public string AccountLabelText
        {
            get => _accountLabelText;
            set => SetProperty(ref _accountLabelText, value);
        }

        private string _checkingAccountText;
        public string CheckingAccountText
        {
            get => _checkingAccountText;
            set => SetProperty(ref _checkingAccountText, value);
        }

        private string _addCheckingaccountLabelText;
        public string AddCheckingaccountLabelText
        {
            get => _addCheckingaccountLabelText;
            set => SetProperty(ref _addCheckingaccountLabelText, value);
        }
        private ObservableCollection<PaymentMethodsModel> _cardListCollection;
        public ObservableCollection<PaymentMethodsModel> CardListCollection
        {
            get => _cardListCollection;
            set => SetProperty(ref _cardListCollection, value);
        }
        private int _cardListHeight;
        public int CardListHeight
        {
            get => _cardListHeight;
            set => SetProperty(ref _cardListHeight, value);
        }

        private bool _isCheckingAccountLabelVisible;
        public bool IsCheckingAccountLabelVisible
        {
            get => _isCheckingAccountLabelVisible;
            set => SetProperty(ref _isCheckingAccountLabelVisible, value);
        }

        private string _editCancelText = "Edit";
        public string EditCancelText
        {
            get => _editCancelText;
            set => SetProperty(ref _editCancelText, value);
        }

        /// <summary>
        /// Toggles delete mode by reading the button caption itself: "Edit" turns IsDelete on for
        /// every listed account and changes the caption to "Cancel", and any other caption reverses
        /// both.
        /// </summary>
        private void EnableDeleteButton()
        {
            if (EditCancelText == "Edit")
            {
                CardListCollection.ForEach(item =>
                            {
                                item.IsDelete = true;
                            });
                EditCancelText = "Cancel";
            }
            else
            {
                CardListCollection.ForEach(item =>
                {
                    item.IsDelete = false;
                });
                EditCancelText = "Edit";
            }
        }
        private string _navigationFromScreen;
        public string NavigationFromScreen
        {
            get => _navigationFromScreen;
            set => SetProperty(ref _navigationFromScreen, value);
        }

        private string _selectedAmount;
        public string SelectedAmount
        {
            get => _selectedAmount;
            set => SetProperty(ref _selectedAmount, value);
        }

        /// <summary>
        /// Each parameter is read only if present, so values from an earlier navigation remain when
        /// a later one omits them. The load is fired without awaiting, so this method returns
        /// before the data arrives.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
                NavigationFromScreen = parameters["NavigationScreenName"].ToString();

            if (parameters != null && parameters.ContainsKey("SelectedAmount"))
                SelectedAmount = parameters["SelectedAmount"].ToString();

            if (parameters != null && parameters.ContainsKey("NavigationBack"))
                IsNavigateBack = parameters["NavigationBack"].ToString();
            if (parameters != null && parameters.ContainsKey("NewCheckingAccountAdded"))
            {
                // A true value here re-arms _isDirty so the load below refetches; a false value
                // suppresses it even on the first visit.
                _isDirty = Convert.ToBoolean(parameters["NewCheckingAccountAdded"]);
            }
            LoadPaymentMethods().SafeFireAndForget();
        }
        /// <summary>
        /// Removes the account from the list only after the service reports success, then
        /// recomputes the height at 40 per row. For example, deleting one of 3 accounts gives 80,
        /// and IsEditMode stays true while any account remains.
        /// </summary>
        async Task DeleteCard(PaymentMethodsModel paymentItem)
        {
            IsBusy = true;
            var isDeleted = await _billingPaymentService.DeleteCard(_sessionStore.UserProfile.PolicySummaryId,
                paymentItem.PaymentMappingId, _cancellationTokenSource.Token);
            IsBusy = false;
            if (isDeleted)
            {
                CardListCollection.Remove(paymentItem);
                CardListHeight = CardListCollection.Count * 40;
                if (CardListCollection.Count > 0)
                {
                    IsEditMode = true;
                }
                else
                {
                    IsEditMode = false;
                }
            }
        }
        /// <summary>
        /// Loads at most once per set of the _isDirty flag. A failure shows the exception message,
        /// reports it to analytics, and still clears the flag in the finally block.
        /// </summary>
        async Task LoadPaymentMethods()
        {
            try
            {
                if (!_isDirty)
                {
                    return;
                }
                IsBusy = true;
                // A policy that is cancelled and not reinstatable, or a no-card billing account,
                // hides the add button. Nothing in this class sets it back to true.
                if (_sessionStore.UserProfile.PolicyBillingStatus == Enums.PolicyBillingStatus.PolicyIsCancalledAndNotReInstatable
                    || _sessionStore.UserProfile.BillingDetail.IsNoCardAccount)
                {
                    IsAddNewCardVisible = false;
                }
                var paymentMethods = await _billingPaymentService.GetPaymentMethodList(_sessionStore.UserProfile.PolicySummaryId.ToString(), _cancellationTokenSource.Token);
                UpdateUI(paymentMethods);
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
                _isDirty = false;
            }
        }
        /// <summary>
        /// Replaces the bound collection with only the items whose PaymentType is
        /// "CheckingAccount", then rewrites each Number for display.
        /// </summary>
        private void UpdateUI(ObservableRangeCollection<PaymentMethodsModel> paymentMethodCollection)
        {
            var filteredData = paymentMethodCollection.Where(item => item.PaymentType.Equals("CheckingAccount"));
            CardListCollection = new ObservableCollection<PaymentMethodsModel>(filteredData);
            // Trim removes asterisks only from the ends of the number. For example, "****1234"
            // becomes "1234", while a number like "12*34" keeps its inner asterisk.
            CardListCollection.ForEach(item => { item.Number = item.Number.Trim('*'); });
            CardListCollection.ForEach(item =>
            {
                // Numbers shorter than four characters are shown whole, so "12" becomes "Account
                // ending in 12". Longer numbers keep their last four characters, so "123456789"
                // becomes "Account ending in 6789".
                if (item.Number.Length < 4)
                {
                    item.Number = "Account ending in " + item.Number;
                }
                else
                {
                    item.Number = "Account ending in " + item.Number.Substring(item.Number.Length - 4);
                }
            });
            // When the screen is reached from profile or billing for an AutoPilot policy, the list
            // is put in edit mode and no tap command is created. Every other combination gets the
            // command that leads to payment confirmation.
            if ((NavigationFromScreen == "My Profile" || NavigationFromScreen == "BillingPaymentsView")
                && _sessionStore.UserProfile.PolicySourceSystem.Equals("AutoPilot"))
            {
                if (CardListCollection.Count > 0)
                    IsEditMode = true;
            }
            else
            {
                GotoConfirmPaymentViewCommand = new DelegateCommand<object>(async (selectedbankaccount) => await GotoConfirmPaymentView(selectedbankaccount));
            }


            if (NavigationFromScreen == "Payment Amount View")
            {
                AccountLabelText = "Select Account";
            }
            else
            {
                AccountLabelText = "Checking Account";
            }
            // The checking-account heading shows only when at least one account exists, and the
            // add label's wording changes to match. CheckingAccountText is left unchanged when the
            // list is empty.
            if (CardListCollection.Count > 0)
            {
                CheckingAccountText = "Checking Account";
                AddCheckingaccountLabelText = "Add different checking account";
                IsCheckingAccountLabelVisible = true;
            }
            else
            {
                AddCheckingaccountLabelText = "Add checking account";
                IsCheckingAccountLabelVisible = false;
            }
            if (CardListCollection.Count > 0)
            {
                // Clears IsLastItemLineVisible on the final row only. The guard above avoids
                // indexing at -1 when the list is empty.
                CardListCollection[CardListCollection.Count - 1].IsLastItemLineVisible = false;
            }
            // Each row counts as 40 units of height, so an empty list gets 0 and four accounts get
            // 160.
            CardListHeight = CardListCollection.Count * 40;
        }

        private bool _isAddNewCardVisible = true;
        public bool IsAddNewCardVisible
        {
            get => _isAddNewCardVisible;
            set => SetProperty(ref _isAddNewCardVisible, value);
        }

        private string _isNavigateBack;
        public string IsNavigateBack
        {
            get => _isNavigateBack;
            set => SetProperty(ref _isNavigateBack, value);
        }

        private PaymentMethodsModel _selectedBank;
        public PaymentMethodsModel SelectedBank
        {
            get => _selectedBank;
            set => SetProperty(ref _selectedBank, value);
        }

        /// <summary>
        /// The profile and billing screens are also rejected here, so a tap never navigates from
        /// those entry points, even if the command exists from an earlier load.
        /// </summary>
        private async Task GotoConfirmPaymentView(object selectedbankaccount)
        {
            if (NavigationFromScreen == "My Profile"
                || NavigationFromScreen == "BillingPaymentsView")
            {
                return;
            }
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            if (selectedbankaccount != null)
            {
                // The command parameter is expected to be the list's ItemTappedEventArgs, and its
                // Item becomes the selected account.
                SelectedBank = (selectedbankaccount as ItemTappedEventArgs).Item as PaymentMethodsModel;
                NavigationParameters navigationParam = new NavigationParameters();
                navigationParam.Add("PaymentMappingId", SelectedBank.PaymentMappingId);
                navigationParam.Add("PolicySummaryId", SelectedBank.PolicySummaryId);
                // Number already holds the "Account ending in" display text set by UpdateUI, not
                // the raw value from the service.
                navigationParam.Add("Number", SelectedBank.Number);
                navigationParam.Add("NavigationScreenName", NavigationFromScreen);

                // The amount is forwarded only when one was supplied on arrival, so the next page
                // sees the same optional parameter.
                if (!string.IsNullOrEmpty(SelectedAmount))
                {
                    navigationParam.Add("SelectedAmount", SelectedAmount);
                }

                await NavigationService.NavigateAsync("ConfirmPaymentViaCheckingAccountView", navigationParam);
            }
        }


        #endregion
        #region Command(s)
        public CustomCommand AddNewCheckingAccountCommand { get; private set; }
        /// <summary>
        /// Passes on the calling screen name and any amount so the add-account flow keeps the
        /// payment context. The list reloads afterwards only if the returning navigation sets
        /// NewCheckingAccountAdded to true.
        /// </summary>
        private async Task GotoAddNewCheckingAccountView()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            NavigationParameters navigationParam = new NavigationParameters();
            navigationParam.Add("NavigationScreenName", NavigationFromScreen);

            if (!string.IsNullOrEmpty(SelectedAmount))
            {
                navigationParam.Add("SelectedAmount", SelectedAmount);
            }

            await NavigationService.NavigateAsync("AddNewCheckingAccountView", navigationParam);
        }
        public DelegateCommand<object> GotoConfirmPaymentViewCommand
        {
            get => _gotToConfirmPaymentViewCommad;
            set => SetProperty(ref _gotToConfirmPaymentViewCommad, value);
        }

        public CustomCommand EditCreditDebitCardsCommand { get; private set; }
        public MvvmHelpers.Commands.Command<PaymentMethodsModel> DeleteCardCommand { get; private set; }
        public CustomCommand TryAgainCheckingAccountDataCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }

        #endregion
    }
}
