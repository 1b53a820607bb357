/*
 * Lists the policy's saved cards so the user can pick one to pay with, add a new one, or delete
 * one in edit mode. OnNavigatedTo records the caller's screen name, the amount and a reload flag,
 * then starts LoadPaymentMethods without awaiting it. _isDirty decides whether that call fetches
 * anything. It is raised at construction, after a deletion and by a "NewCardAdded" parameter, and
 * cleared whenever a load finishes. Callers "My Profile" and "BillingPaymentsView" can only view
 * and edit the list, with edit mode for "AutoPilot" policies, while other callers can tap a card
 * to reach the confirm-payment screen. Deleting goes through a confirmation dialog whose action
 * runs IsDeleteCard on the card stored in PaymentsMethodItem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;
using Xamarin.Forms.Internals;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    public class SelectCardViewModel : BaseViewModel
    {
        readonly IBillingPaymentService _billingPaymentService;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Created in the constructor, and on appearing when null; dropped on disappearing. Service
        /// calls read its Token, so a call made while it is null throws and is caught as an error
        /// alert.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Assigned only by LoadPaymentMethods, and only for callers other than "My Profile" and
        /// "BillingPaymentsView"; until then it is null.
        /// </summary>
        private DelegateCommand<object> _gotToConfirmPaymentViewCommad;
        /// <summary>
        /// Gate for LoadPaymentMethods: while false, that method returns without fetching.
        /// </summary>
        private bool _isDirty;
        private System.Action _CancelAction;
        private System.Action _okAction;
        private PaymentMethodsModel _paymentsMethodItem;
        private bool _isDelete;
        /// <summary>
        /// Replaced wholesale on each real load, so per-row flags such as IsDelete, CardIcon and
        /// IsLastItemLineVisible last only until the next fetch.
        /// </summary>
        private ObservableCollection<PaymentMethodsModel> _cardListCollection;
        /// <summary>
        /// 80 per card: three cards give 240, an empty list gives 0.
        /// </summary>
        private int _cardListHeight;
        private PaymentMethodsModel _selectedCard;
        private string _selectCardLabelText;
        private bool _isEditMode;
        /// <summary>
        /// Label of the edit toggle. EnableDeleteButton compares it with "Edit" to decide which way
        /// to switch, so the strings here and there must match.
        /// </summary>
        private string _editCancelText = "Edit";
        public CustomCommand AddNewDebitCreditCardCommand { get; private set; }

        public DelegateCommand<object> GotToConfirmPaymentViewCommad
        {
            get
            {
                return this._gotToConfirmPaymentViewCommad;
            }

            set
            {
                this.SetProperty(ref this._gotToConfirmPaymentViewCommad, value, nameof(this.GotToConfirmPaymentViewCommad));
            }
        }

        public CustomCommand EditCreditDebitCardsCommand { get; private set; }
        public Command<PaymentMethodsModel> DeleteCardCommand { get; private set; }
        public CustomCommand TryAgainSelectCardDataCommand { get; private set; }
        public CustomCommand ReturnToHomeCommand { get; private set; }

        /// <summary>
        /// Starts true, and LoadPaymentMethods can only turn it off.
        /// </summary>
        private bool _isAddNewCardVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectCardViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service to navigate to other screen.</param>
        /// <param name="dialogService">The dialog service to prompt popup with params.</param>
        /// <param name="logger">ILogger implementation.</param>
        /// <returns>SelectCardViewModel instance.</returns>
        public SelectCardViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IBillingPaymentService billingPaymentService,
            ISessionStore sessionStore) : base(navigationService, dialogService, logger)
        {
            Title = "SelectCardView";
            _billingPaymentService = billingPaymentService;
            _sessionStore = sessionStore;

            AddNewDebitCreditCardCommand = new CustomCommand(async () => await GoToAddNewDebitCreditCardView());
            EditCreditDebitCardsCommand = new CustomCommand(() => EnableDeleteButton());
            DeleteCardCommand = new Command<PaymentMethodsModel>(async (x) => await DeleteCard(x));
            TryAgainSelectCardDataCommand = new CustomCommand(() => TryAgainSelectCardData());
            ReturnToHomeCommand = new CustomCommand(async () => await ReturnToHome());
            // This action performs the deletion. ShowCancelPopup hands it to the dialog, so the
            // dialog decides when the service call runs.
            OkAction = async () => await IsDeleteCard();
            //Update cards data will fetched if user added new card or deleted card
            _isDirty = true;
            if (this._cancellationTokenSource == null)
            {
                this._cancellationTokenSource = new CancellationTokenSource();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Only restores the token source after a disappear; loading is driven by
            // OnNavigatedTo, not here.
            if (this._cancellationTokenSource == null)
            {
                this._cancellationTokenSource = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Called when view is no longer active and going away.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            this._cancellationTokenSource = null;
        }
        private async Task IsDeleteCard()
        {
            try
            {
                IsBusy = true;
                // PaymentsMethodItem is the card that DeleteCard stored before opening the dialog.
                // The profile must be loaded, because its PolicySummaryId is read directly.
                bool isCardDeleted = await _billingPaymentService.DeleteCard(_sessionStore.UserProfile.PolicySummaryId, PaymentsMethodItem.PaymentMappingId, _cancellationTokenSource.Token);
                CardListCollection.Remove(PaymentsMethodItem);
                if (isCardDeleted)
                {
                    // Height and edit state follow the remaining count only when the service
                    // confirms the deletion. Two cards left give 160, and edit mode stays on only
                    // for "AutoPilot" policies. With none left, edit mode turns off and the toggle
                    // resets to "Edit".
                    CardListHeight = CardListCollection.Count * 80;
                    if (CardListCollection.Count > 0)
                    {
                        IsEditMode = _sessionStore.UserProfile.PolicySourceSystem.Equals("AutoPilot");
                    }
                    else
                    {
                        IsEditMode = false;
                        EditCancelText = "Edit";
                    }
                }
                // Makes the next navigation to this view refetch. An exception skips this line.
                _isDirty = true;
            }
            catch (Exception e)
            {
                this.ShowErrorAlert(e.Message);
                Analytics.ReportException(e, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void TryAgainSelectCardData()
        {
            Logger.Log("try again...", null);
        }

        private async Task ReturnToHome()
        {
            // Message by user to select tab.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }

        /// <summary>
        /// Fetches all payment methods, keeps the cards, and sets up the list, heading and mode for
        /// the caller. The finally block runs even on the early return, so a skipped load still
        /// clears IsBusy and _isDirty.
        /// </summary>
        private async Task LoadPaymentMethods()
        {
            try
            {
                if (!_isDirty)
                {
                    return;
                }

                IsBusy = true;
                
                // A cancelled, non-reinstatable policy or billing detail flagged IsNoCc hides the
                // add-card option. BillingDetail is read only when the first check fails, and a
                // null profile or billing detail throws into the catch below.
                if (this._sessionStore.UserProfile.PolicyBillingStatus == PolicyBillingStatus.PolicyIsCancalledAndNotReInstatable)
                {
                    this.IsAddNewCardVisible = false;
                }
                else if (this._sessionStore.UserProfile.BillingDetail.IsNoCc)
                {
                    this.IsAddNewCardVisible = false;
                }

                var allPaymentMethods = await _billingPaymentService.GetPaymentMethodList(
                    _sessionStore.UserProfile.PolicySummaryId.ToString(),
                    _cancellationTokenSource.Token);

                // Keeps only items whose PaymentType is exactly "Cards". The comparison is
                // case-sensitive, and an item with a null PaymentType throws.
                var defaultPaymentMethod = allPaymentMethods.Where(item => item.PaymentType.Equals("Cards"));
                CardListCollection = new ObservableCollection<PaymentMethodsModel>(defaultPaymentMethod);
                foreach (var item in CardListCollection)
                {
                    // Each item gets its icon from its card type before the list is shown.
                    item.CardIcon = CommonHelper.GetCardIcon(item.CardType);
                }
                if (CardListCollection.Count > 0)
                {
                    // The count check keeps an empty list from indexing -1.
                    CardListCollection[CardListCollection.Count - 1].IsLastItemLineVisible = false; // Hide line for last item
                }
                
                // Example: 3 cards give 3 * 80 = 240.
                CardListHeight = CardListCollection.Count * 80;
                if (NavigationFromScreen == "My Profile" || NavigationFromScreen=="BillingPaymentsView")
                {
                    SelectCardLabelText = "Credit & Debit Cards";
                }
                else
                {
                    SelectCardLabelText = "Select Card";
                }

                // Edit mode turns on only for the two management callers, a policy source of
                // "AutoPilot" and at least one card; this method never turns it off. Every other
                // combination, including a management caller with a non-AutoPilot policy, takes
                // the else branch.
                if ((NavigationFromScreen == "My Profile"|| NavigationFromScreen == "BillingPaymentsView") && _sessionStore.UserProfile.PolicySourceSystem.Equals("AutoPilot"))
                {
                    if (CardListCollection.Count > 0)
                    {
                        IsEditMode = _sessionStore.UserProfile.PolicySourceSystem.Equals("AutoPilot");
                    }
                }
                else
                {
                    // Management callers with a non-AutoPilot policy also get this command, but
                    // GotToConfirmPaymentView returns at once for them.
                    GotToConfirmPaymentViewCommad = new DelegateCommand<object>(async (object selectedcard) => await GotToConfirmPaymentView(selectedcard));
                }
            }
            catch (Exception e)
            {
                // The finally block still clears _isDirty, so after a failed load the next
                // navigation does not retry unless a "NewCardAdded" parameter raises the flag
                // again.
                this.ShowErrorAlert(e.Message);
                Analytics.ReportException(e, true);
            }
            finally
            {
                IsBusy = false;
                _isDirty = false;
            }
        }

        /// <summary>
        /// Passed into the dialog alongside OkAction in ShowCancelPopup. Nothing in this class
        /// assigns it, so it is null unless set from outside.
        /// </summary>
        public Action CancelAction
        {
            get
            {
                return _CancelAction;
            }

            set
            {
                this.SetProperty(ref _CancelAction, value, nameof(this.CancelAction));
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
                this.SetProperty(ref _okAction, value, nameof(this.OkAction));
            }
        }

        private void ShowCancelPopup()
        {
            // The "DialogView" dialog reads these keys. OkAction, which deletes, is passed as
            // cancelAction next to the "Ok" cancelButton label. CancelAction is passed as okAction
            // next to the cancel label.
            var dialogParams = new DialogParameters
                {
                    { "title", AppResources.Are_you_sure },
                    { "message", "Are you sure you want to delete the card? "},
                    { "cancelButton", "Ok" },
                    { "okButton", AppResources.Policy_Cancel },
                    { "cancelAction", OkAction },
                    { "okAction", CancelAction },
                };
            DialogService.ShowDialog("DialogView", dialogParams);
        }

        private async Task DeleteCard(PaymentMethodsModel paymentItem)
        {
            // Offline stops before the card is stored or the dialog opens, so nothing is deleted.
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }
         
            PaymentsMethodItem = paymentItem;
            ShowCancelPopup();
        }

        private void EnableDeleteButton()
        {
            // Switches every card's IsDelete flag together with the label. "Edit" puts all rows
            // into delete mode and shows "Cancel"; any other label switches them back.
            // CardListCollection must already be loaded, since a null collection throws.
            if (EditCancelText.Equals("Edit"))
            {
                CardListCollection.ForEach(item => item.IsDelete = true);
                EditCancelText = "Cancel";
            }
            else
            {
                CardListCollection.ForEach(item => item.IsDelete = false);
                EditCancelText = "Edit";
            }
        }

        public PaymentMethodsModel PaymentsMethodItem
        {
            get
            {
                return this._paymentsMethodItem;
            }

            set
            {
                this.SetProperty(ref this._paymentsMethodItem, value, nameof(this.PaymentsMethodItem));
            }
        }

        public bool IsDelete
        {
            get
            {
                return _isDelete;
            }

            set
            {
                this.SetProperty(ref _isDelete, value, nameof(this.IsDelete));
            }
        }

        public ObservableCollection<PaymentMethodsModel> CardListCollection
        {
            get
            {
                return this._cardListCollection;
            }

            set
            {
                this.SetProperty(ref this._cardListCollection, value, nameof(this.CardListCollection));
            }
        }

        public int CardListHeight
        {
            get
            {
                return this._cardListHeight;
            }

            set
            {
                this.SetProperty(ref this._cardListHeight, value, nameof(this.CardListHeight));
            }
        }

        public string EditCancelText
        {
            get
            {
                return this._editCancelText;
            }

            set
            {
                this.SetProperty(ref this._editCancelText, value, nameof(this.EditCancelText));
            }
        }

        public PaymentMethodsModel SelectedCard
        {
            get
            {
                return this._selectedCard;
            }

            set
            {
                this.SetProperty(ref this._selectedCard, value, nameof(this.SelectedCard));
            }
        }

        public string SelectCardLabelText
        {
            get
            {
                return this._selectCardLabelText;
            }

            set
            {
                this.SetProperty(ref this._selectCardLabelText, value, nameof(this.SelectCardLabelText));
            }
        }

        public bool IsEditMode
        {
            get
            {
                return this._isEditMode;
            }

            set
            {
                this.SetProperty(ref this._isEditMode, value, nameof(this.IsEditMode));
            }
        }

        private string _navigationFromScreen;
        private string _selectedAmount;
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

        public bool IsAddNewCardVisible
        {
            get
            {
                return this._isAddNewCardVisible;
            }

            set
            {
                this.SetProperty(ref this._isAddNewCardVisible, value, nameof(this.IsAddNewCardVisible));
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.ContainsKey("NavigationScreenName"))
                {
                    NavigationFromScreen = parameters["NavigationScreenName"].ToString();
                }
                // SelectedAmount is not read for "My Profile", so a card used from there carries
                // no amount forward. A null parameters object skips all keys but still starts the
                // load.
                if (NavigationFromScreen != "My Profile")
                {
                    if (parameters.ContainsKey("SelectedAmount"))
                    {
                        SelectedAmount = parameters["SelectedAmount"].ToString();
                    }
                }
                if (parameters.ContainsKey("NavigationBack"))
                {
                    IsNavigateBack = parameters["NavigationBack"].ToString();
                }

                if (parameters.ContainsKey("NewCardAdded"))
                {
                    // False overrides the constructor's true, so the load below then returns
                    // without fetching.
                    _isDirty =Convert.ToBoolean( parameters["NewCardAdded"]);
                }
            }

            // Not awaited, so navigation completes before the list arrives; LoadPaymentMethods
            // catches its own exceptions.
            this.LoadPaymentMethods().SafeFireAndForget();
        }

        private async Task GotToConfirmPaymentView(object selectedcard)
        {
            // For management callers, tapping a card does nothing.
            if (NavigationFromScreen == "My Profile"|| NavigationFromScreen == "BillingPaymentsView")
            {
                return;
            }

            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            // The argument must be an ItemTappedEventArgs whose Item is a PaymentMethodsModel.
            // With any other type the as-casts give null and reading SelectedCard's members
            // throws. A null argument does nothing.
            if(selectedcard != null)
            {
                SelectedCard = (selectedcard as Xamarin.Forms.ItemTappedEventArgs).Item as PaymentMethodsModel;
                NavigationParameters param = new NavigationParameters();
                // The confirm screen receives the card's mapping and policy ids, its type and
                // number, and the caller name; the amount is added only when non-empty.
                param.Add("PaymentMappingId", SelectedCard.PaymentMappingId);
                param.Add("PolicySummaryId", SelectedCard.PolicySummaryId);
                param.Add("Cardtype", SelectedCard.CardType);
                param.Add("Number", SelectedCard.Number); 
                param.Add("NavigationScreenName", this.NavigationFromScreen);
                if (!string.IsNullOrEmpty(SelectedAmount))
                {
                    param.Add("SelectedAmount", this.SelectedAmount);
                }
                await NavigationService.NavigateAsync("ConfirmPaymentView", param);
            }
        }

        private async Task GoToAddNewDebitCreditCardView()
        {
            if (CheckAndAlertIfNoInternetConnection())
            {
                return;
            }

            NavigationParameters param = new NavigationParameters();
            param.Add("NavigationScreenName", this.NavigationFromScreen);
            // As on the other routes, a null or empty amount is left out of the parameters.
            if (!string.IsNullOrEmpty(SelectedAmount))
            {
                param.Add("SelectedAmount", this.SelectedAmount);
            }
            await NavigationService.NavigateAsync("AddNewCardView", param);
        }

        private string _creditDebitCardNumber;
        public string CreditDebitCardNumber
        {
            get
            {
                return this._creditDebitCardNumber;
            }

            set
            {
                this.SetProperty(ref this._creditDebitCardNumber, value, nameof(this.CreditDebitCardNumber));
            }
        }

        private string _isNavigateBack;
        /// <summary>
        /// Text form of the "NavigationBack" parameter, as stored by OnNavigatedTo.
        /// </summary>
        public string IsNavigateBack
        {
            get
            {
                return this._isNavigateBack;
            }

            set
            {
                this.SetProperty(ref this._isNavigateBack, value, nameof(this.IsNavigateBack));
            }
        }
    }
}
