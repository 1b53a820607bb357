/*
 * Drives the policy list screen: each time it appears, or after a policy is added, or when
 * connectivity changes before a first successful load, it fetches policy summaries and wraps each
 * one in a PolicyHomeItemViewModel inside PolicyListSource. An Edit toggle switches the heading
 * text between the edit and cancel resources and pushes the edit flag to every item. Each item
 * calls back into DeletePolicy, which remembers the policy number and opens a confirmation dialog
 * whose OK action runs RemovePolicy. Removing a policy unlinks it, then either routes to the
 * add-policy screen when it was the last one counted, or reloads the list and clears the cached
 * billing data. Tapping an item outside edit mode either switches the app's active policy or opens
 * that policy's details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism;
using Prism.Commands;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class PolicyHomeViewModel : BaseLazyUpdateViewModel<SAResponseModel<IList<PolicySummaryModel>>>, IActiveAware
    {
        public CustomCommand AddExistingActivePolicyCommand { get; private set;}
        public CustomCommand EditCommand { get; private set; }
        public CustomCommand DeleteCommand { get; private set; }
        public CustomCommand GetQuoteCommand { get; private set; }
        public DelegateCommand<object> PolicyDetailsCommand { get; private set; }
        public CustomCommand TryAgainPolicyDataCommand { get;private set; }

        /// <summary>
        /// The constructor points these at RemovePolicy and Cancel, and DeletePolicy hands them to
        /// the dialog as its okAction and cancelAction.
        /// </summary>
        public Action OkAction { get { return _OkAction; } set { SetProperty(ref _OkAction, value); } }
        public Action CancelAction { get { return _CancelAction; } set { SetProperty(ref _CancelAction, value); } }
        public ObservableCollection<PolicyHomeItemViewModel> PolicyListSource
        {
            get { return _policyListSource;}
            set { SetProperty(ref _policyListSource, value); }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// LoadData sets this to the policy count times _listItemHeight, so three policies give
        /// 300.
        /// </summary>
        public int Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }
        public string PolicyHeading
        {
            get => _policyHeading;
            set => SetProperty(ref _policyHeading, value);
        }

        public string PolicyHeadingAutomationProperty
        {
            get => _policyHeadingAutomationProperty;
            set => SetProperty(ref _policyHeadingAutomationProperty, value);
        }

        public string EditPolicyHeading 
        {
            get => _editPolicyHeading;
            set => SetProperty(ref _editPolicyHeading, value);

        }

        public string EditPolicyHeadingAutomationProperty
        {
            get => _editPolicyHeadingAutomationProperty;
            set => SetProperty(ref _editPolicyHeadingAutomationProperty, value);
        }

        /// <summary>
        /// Prism's SetProperty runs RaiseIsActiveChanged only when the value actually changes, so
        /// setting the same value twice raises IsActiveChanged once.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }

        /// <summary>
        /// There is no backing field, so LoadData raises the change notice itself once summaries
        /// arrive. The value is true before the first load and whenever no loaded policy is active.
        /// </summary>
        public bool ShouldShowGetQuote
        {
            get => _policySummary == null || !_policySummary.Any(x => x.IsActive);
        }

        public bool IsBackButtonVisible
        {
            get => _isBackButtonVisible;
            set => SetProperty(ref _isBackButtonVisible, value, RaiseIsActiveChanged);
        }

        /// <summary>
        /// This is the height of one row, used only to derive Height.
        /// </summary>
        private readonly int _listItemHeight = 100;
        private int _height;
        private string _policyHeading;
        private string _policyHeadingAutomationProperty;
        private string _editPolicyHeading;
        private string _editPolicyHeadingAutomationProperty;
        /// <summary>
        /// DeletePolicy sets this and RemovePolicy reads it when the dialog is confirmed, so only
        /// the most recent delete request is remembered.
        /// </summary>
        private string _policyNumberToDelete;
        private bool editMode;
        /// <summary>
        /// This becomes true only after a load finishes without an exception. Once it is true,
        /// ConnectivityChanged no longer reloads.
        /// </summary>
        private bool _policyDataLoaded;
        /// <summary>
        /// This is created in the constructor and again in OnAppearing when it is null, and
        /// OnDisappearing drops it. Its token is passed to the service calls.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private Action _OkAction;
        private Action _CancelAction;
        private IList<PolicySummaryModel> _policySummary;
        private readonly IPolicyService _policyService;
        private readonly IBrowser _browser;
        private readonly ISessionStore _sessionStore;
        private ObservableCollection<PolicyHomeItemViewModel> _policyListSource;
        private bool _isActive;
        private bool _isBackButtonVisible;

        public PolicyHomeViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPolicyService policyService, IBrowser browser, ISessionStore sessionStore) : base(navigationService, dialogService, logger)
        {
            _policyService = policyService;
            _browser = browser;
            _sessionStore = sessionStore;

            AddExistingActivePolicyCommand = new CustomCommand(async () => await AddExistingActivePolicy());
            EditCommand = new CustomCommand(() => Edit());
            GetQuoteCommand = new CustomCommand(async () => await GetAQuoteAsync());
            EditPolicyHeading = AppResources.Policy_Edit;
            EditPolicyHeadingAutomationProperty = AppResources.Policy_Edit + " Link";
            PolicyDetailsCommand = new DelegateCommand<object>(async (policyInfo) => await PolicyDetails(policyInfo));
            TryAgainPolicyDataCommand = new CustomCommand(async () => await TryAgainPolicyData());
            // The async lambda becomes an async void Action, so the dialog cannot await the
            // removal.
            OkAction = new Action(async () => await RemovePolicy());
            CancelAction = new Action(Cancel);
            
            IsBackButtonVisible = false;
            Title = "Policies";

            if (_cancellationTokenSource == null)
                _cancellationTokenSource = new CancellationTokenSource();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // OnDisappearing cleared the source, so it has to be rebuilt before the load reads its
            // token. The load is started without awaiting so OnAppearing returns at once. LoadData
            // catches its own exceptions.
            if (_cancellationTokenSource == null)
                _cancellationTokenSource = new CancellationTokenSource();
                        MvvmHelpers.Utils.SafeFireAndForget(LoadData());
            Analytics.TrackButtonTap("Home_Policies", "Home", null, true);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _cancellationTokenSource = null;
        }
        
        private async Task TryAgainPolicyData()
        {
            await LoadData();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The list reloads only when the flag is present and converts to true. If the flag is
            // absent or false, the current list is kept.
            if (parameters != null && parameters.ContainsKey("PolicyAddedSuccessfully") &&
                Convert.ToBoolean(parameters["PolicyAddedSuccessfully"]))
            {
                LoadData();
            }

            // Only the presence of this key is checked, not its value.
            if (parameters != null && parameters.ContainsKey("NavigationScreenName"))
            {
                IsBackButtonVisible = true;
            }
        }

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            base.ConnectivityChanged(sender, e);

            // Before the first successful load, every connectivity change starts a load attempt.
            // LoadData returns immediately while offline.
            if (_policyDataLoaded)
                return;
             LoadData();
        }

        private async Task LoadData()
        {
            // While offline, LoadData returns before touching the list, the heading or IsBusy.
            if (IsOffline) return;
            try
            {
                IsBusy = true;

                // The view is bound to an empty collection during the request. Items are later
                // added to this same instance, so the bound list picks them up through collection
                // change notices.
                var policyList = new ObservableCollection<PolicyHomeItemViewModel>();
                PolicyListSource = policyList;

                PolicyHeading = PolicyListSource.Count == 1 ? AppResources.Your_Policy : AppResources.Your_Policies;
                PolicyHeadingAutomationProperty = PolicyListSource.Count == 1 ? AppResources.Your_Policy + " Heading" : AppResources.Your_Policies + " Heading";
                _policySummary = await _policyService.GetPolicySummaryAsync(_cancellationTokenSource.Token, false);
                RaisePropertyChanged(nameof(ShouldShowGetQuote));
                // Height is derived from the fetched count, for example 2 policies times 100 gives
                // 200.
                Height = _policySummary.Count * _listItemHeight;
                foreach (var policy in _policySummary)
                {

                    // Each item gets DeletePolicy as its delete callback.
                    policyList.Add(new PolicyHomeItemViewModel(policy, DeletePolicy));
                }
                _policyDataLoaded = true;
            }
            catch (NullReferenceException ex)
            {
                Analytics.ReportException(ex);
            }
            catch (Exception ex)
            {
                ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AddExistingActivePolicy()
        {
            Analytics.TrackButtonTap("Add Existing Auto Policy Button", "", null, false);
            await NavigationService.NavigateAsync("AddExistingAutoPolicyView");
        }

        private void Edit()
        {
            Analytics.TrackButtonTap("Policy Edit Button", "", null, false);

            // Edit mode is tracked by comparing the heading text. Edit switches to Cancel and
            // turns editing on, and any other text switches back and turns it off.
            if(EditPolicyHeading == AppResources.Policy_Edit)
            {
                EditPolicyHeading = AppResources.Policy_Cancel;
                EditPolicyHeadingAutomationProperty = AppResources.Policy_Cancel + " Link";
                editMode = true;
            }
            else
            {
                EditPolicyHeading = AppResources.Policy_Edit;
                EditPolicyHeadingAutomationProperty = AppResources.Policy_Edit + " Link";
                editMode = false;
            }
            EditModeChanged(editMode);
        }

        private void DeletePolicy(string policyNumber)
        {
            _policyNumberToDelete = policyNumber;
            Analytics.TrackButtonTap("Policy Delete Button", "", null, false);

            // For a profile with IsCaUser true, only active items are counted; otherwise,
            // including a null profile, all items are counted. For example, a CA user with 3 items
            // of which 1 is active gets 1, which selects the last-policy message.
            var policyCountToCheck = _sessionStore.UserProfile?.IsCaUser != true
                ? PolicyListSource?.Count
                : PolicyListSource?.Count(x => x.IsActive);

            DialogService.ShowDialog("DialogView", new DialogParameters
            {
                {"title", AppResources.Policy_Dialog_Title},
                {"message", policyCountToCheck == 1 ? AppResources.Last_Policy_Dialog_Message : AppResources.Policy_Dialog_Message},
                {"cancelButton", AppResources.Policy_Dialog_Cancel_Button},
                {"okButton", AppResources.Policy_Dialog_Remove_Button},
                {"cancelAction", CancelAction},
                {"okAction", OkAction}
            });
        }

        private void Cancel()
        {
            Logger.Log("User cancalled Action");
        }

        private async Task RemovePolicy()
        {
            if (CheckAndAlertIfNoInternetConnection())
                return;

            // The count is taken before unlinking because LoadData later replaces the list.
            var policyCountToCheck = _sessionStore.UserProfile?.IsCaUser != true
                ? PolicyListSource?.Count
                : PolicyListSource?.Count(x => x.IsActive);
            IsBusy = true;
            try
            {
                // Task.Run with a task-returning lambda unwraps the inner task, so this await
                // waits for DeLinkPolicy to finish.
                await Task.Run(() => _policyService.DeLinkPolicy(_policyNumberToDelete, true, _cancellationTokenSource.Token));

                // If the list is null, the count is null and this comparison is false, so the
                // reload path runs.
                if (policyCountToCheck <= 1)
                {
                    _sessionStore.NoAttachedPolicy = true;
                   // The leading slash makes this an absolute navigation, which replaces the
                   // navigation stack with the add-policy page.
                   await NavigationService.NavigateAsync("/AddExistingAutoPolicyView");
                   return;
                }

                await LoadData();
                ((PrismApplication)Application.Current).Container.Resolve<ILocalCache>().Empty(CacheKeyConstants.BillingHomeCacheKey);
                // After a removal the screen leaves edit mode: the heading is reset and every item
                // is made non-editable.
                EditPolicyHeading = AppResources.Policy_Edit;
                EditPolicyHeadingAutomationProperty = AppResources.Policy_Edit + " Link";
                editMode = false;
                EditModeChanged(editMode);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Analytics.ReportException(ex);
            }   
        }

        private async Task GetAQuoteAsync()
        {
            if(CheckAndAlertIfNoInternetConnection())
                return;
            
            Analytics.TrackButtonTap("Get A Quote Button", "", null, false);
            try
            {
                // The URL comes from the app configuration and opens in the external browser. A
                // bad URL or a launch failure is reported, not shown to the user.
                await _browser.OpenAsync(new Uri(AppConfigurations.Instance().GetValue("getAQuoteUrl")), Xamarin.Essentials.BrowserLaunchMode.External);
            }
            catch (Exception ex)
            {
                Analytics.ReportException(ex);
            }
        }

        private async Task PolicyDetails(object policy)
        {
            if(CheckAndAlertIfNoInternetConnection())
                return;

            // Taps are ignored while in edit mode, that is, while the heading reads Cancel.
            if(EditPolicyHeading == AppResources.Policy_Edit)
            {
                // The argument is expected to be ItemTappedEventArgs whose Item is a
                // PolicyHomeItemViewModel.
                string policyNumber = ((policy as ItemTappedEventArgs).Item as PolicyHomeItemViewModel).PolicyNumber;
                var isActive = ((policy as ItemTappedEventArgs).Item as PolicyHomeItemViewModel).IsActive;
                // When App.CanToggleActivePolicy is set, a tap picks the active policy, clears the
                // flag so only one switch happens, and resets navigation to the tab view.
                // Otherwise the details page is pushed with the policy number and its active flag.
                if (App.CanToggleActivePolicy)
                {
                    App.ActivePolicyNumber = policyNumber;
                    App.CanToggleActivePolicy = false;
                    await NavigationService.NavigateAsync("/MenuView/NavigationPage/TabView");
                }
                else
                {
                    NavigationParameters param = new NavigationParameters
                    {
                        {"PolicyNumber", policyNumber }, {"PolicyIsActive", isActive }
                    };
                    await NavigationService.NavigateAsync("PolicyDetailsView", param);
                }
            }
        }

        private void EditModeChanged(bool editMode)
        {
            // With a null or empty list there are no items to update.
            if(PolicyListSource == null || PolicyListSource.Count == 0)
                return;

            foreach (var item in PolicyListSource)
            {
                item.IsEditable = editMode;
            }
        }
    }
}
