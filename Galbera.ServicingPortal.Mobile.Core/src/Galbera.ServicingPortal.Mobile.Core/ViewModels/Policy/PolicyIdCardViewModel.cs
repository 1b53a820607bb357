/*
 * Drives the page that lists a policy's ID cards. OnNavigatedTo takes PolicySummaryId and
 * PolicySourceSystem from the navigation parameters and starts LoadDataAsync without awaiting it.
 * That method fetches cards from the policy service by id, or from the local cache when no id was
 * given, wraps each card in a PolicyIdCardItemViewModel and may then show the acceptance dialog.
 * Items report flips through IDCardFlippedEvent, which updates Height here. A
 * CancellationTokenSource is kept per appearance, and its token is passed to the remote fetch.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Xamarin.Essentials.Interfaces;
using Galbera.ServicingPortal.Mobile.Core.Services.Preferences;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy
{
    public class PolicyIdCardViewModel : BaseViewModel
    {
        #region Commands

        public CustomCommand OpenDialPadCommand { get; private set; }

        public CustomCommand TryAgainPolicyIdCardDataCommand { get; private set; }

        public CustomCommand ReturnToHomeCommand { get; private set; }

        #endregion

        #region Public properties

        private ObservableCollection<PolicyIdCardItemViewModel> _policyIdCardItems;
        public ObservableCollection<PolicyIdCardItemViewModel> PolicyIdCardItems
        {
            get => _policyIdCardItems;
            set => SetProperty(ref _policyIdCardItems, value);
        }

        private bool _shouldShowIndicator;
        public bool ShouldShowIndicator
        {
            get => _shouldShowIndicator;
            set => SetProperty(ref _shouldShowIndicator, value);
        }

        /// <summary>
        /// Matches the 700 front-side height of a fresh item, so the layout fits before any flip.
        /// </summary>
        private int _height = 700;
        public int Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        #endregion

        #region Private fields

        private string _policySummaryId = string.Empty;
        private string _policySourceSystem = string.Empty;
        private readonly IPolicyService _policyService;
        private readonly IPhoneDialer _phoneDialer;
        private readonly IApplicationPreferenceService _applicationPreferenceService;
        /// <summary>
        /// Replaced on each appearance. LoadDataAsync reads its Token, so a fetch relies on the
        /// source created in the constructor or in OnAppearing.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #endregion

        #region Constructor

        public PolicyIdCardViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, IPolicyService policyService, IPhoneDialer phoneDialer, IApplicationPreferenceService applicationPreferenceService) : base(navigationService, dialogService, logger)
        {
            Title = "Policy Id Card";

            // Subscribed in the constructor, so every Height an item publishes reaches CardFlipped
            // for the whole lifetime of this view model.
            EventAggregator.GetEvent<IDCardFlippedEvent>().Subscribe(CardFlipped);

            OpenDialPadCommand = new CustomCommand(() =>
            {
                OpenDialPad();
            });

            TryAgainPolicyIdCardDataCommand = new CustomCommand(() =>
            {
                TryAgainPolicyIdCardData();
            });

            // Async lambda, so the navigation in ReturnToHome is awaited inside the command.
            ReturnToHomeCommand = new CustomCommand(async () =>
            {
                await ReturnToHome();
            });

            _policyService = policyService;
            _phoneDialer = phoneDialer;
            _applicationPreferenceService = applicationPreferenceService;

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        #endregion

        #region Life Cycle methods

        public override void OnAppearing()
        {
            base.OnAppearing();

            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Drops the source; OnAppearing creates a new one when the page shows again.
            _cancellationTokenSource = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Method is used to enable flip card by user.
        /// </summary>
        /// <param name="height">How much height to be shown for card</param>
        private void CardFlipped(int height)
        {
            Analytics.TrackButtonTap("Flip ID Card", Title);
            // Takes the height published by the flipped item: 700 for the front or 750 for the
            // back.
            Height = height;
        }

        /// <summary>
        /// This is used as callback method during error occurs for try and again functinality
        /// </summary>
        private void TryAgainPolicyIdCardData()
        {
            Logger.Log("Try again...");
        }

        private async Task ReturnToHome()
        {
            // The home-tab event is published before the navigation stack is popped to the root
            // page.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }

        /// <summary>
        /// This is used as callback method to open phone dail screen with the call center number
        /// </summary>
        private void OpenDialPad()
        {
            Analytics.TrackButtonTap("Call Claims Center Button", string.Empty);

            try
            {
                // Dials the number held in the resources. All three catch clauses report to
                // analytics, and the general Exception clause must come last for the specific ones
                // to compile.
                _phoneDialer.Open(AppResources.Phone_Number_Value);
            }
            catch (ArgumentNullException exception)
            {
                Analytics.ReportException(exception);
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException exception)
            {
                Analytics.ReportException(exception);
            }
            catch (Exception exception)
            {
                Analytics.ReportException(exception);
            }
        }

        private bool _shouldShowNavigationItems;
        public bool ShouldShowNavigationItems
        {
            get => _shouldShowNavigationItems;
            set => SetProperty(ref _shouldShowNavigationItems, value);
        }

        /// <summary>
        /// LoadDataAsync() will call service layer GetPolicyIDCardsAsync() method and 
        /// method which having responsibilty to call the actual end point. 
        /// </summary>
        private async Task LoadDataAsync(string policySummaryId)
        {
            // IsBusy is cleared in the finally block, so a failed fetch never leaves the busy
            // indicator on.
            IsBusy = true;

            try
            {
                var cards = default(System.Collections.Generic.IList<PolicyIDCardModel>);

                // A non-empty id fetches remotely with the current token; a null or empty id falls
                // back to the cards in the local cache.
                if (!string.IsNullOrEmpty(policySummaryId))
                {
                    cards = await _policyService.GetPolicyIDCardsAsync(policySummaryId, false, _cancellationTokenSource.Token);
                }
                else
                {
                    cards = _policyService.GetPolicyIDCardsFromLocalCache();
                }

                // A new collection replaces the old one, so repeated loads do not pile up items.
                // Save shows only when the id is not blank: an id of "  " still fetches remotely
                // but hides Save.
                PolicyIdCardItems = new ObservableCollection<PolicyIdCardItemViewModel>();
                foreach (var card in cards)
                {
                    PolicyIdCardItems.Add(new PolicyIdCardItemViewModel(card, _policySourceSystem, !string.IsNullOrWhiteSpace(policySummaryId)));
                }

                // The page indicator shows only for two or more cards; one card or none hides it.
                ShouldShowIndicator = PolicyIdCardItems.Count > 1;
            }
            catch (Exception exception)
            {
                // Any failure, including a null card list from the service, which makes the
                // foreach throw, is reported here, and the dialog below still runs.
                Analytics.ReportException(exception);
            }
            finally
            {
                IsBusy = false;
            }

            // Shown after every load, successful or not, until the user ticks the dialog's
            // checkbox, which DontShowCheck stores as a preference.
            if (!_applicationPreferenceService.DontShowPolicyIdCardDialog)
            {
                System.Action dontShowCheckAction = DontShowCheck;
                System.Action closeAction = CloseDialog;
                DialogService.ShowDialog("IdCardAcceptanceDialogView", new DialogParameters {
                           { "title", AppResources.Id_Card_Dialog_Title },
                           { "message", AppResources.Id_Card_Dialog_Desciption },
                           { "closeButton", "Close" },
                            { "closeAction", closeAction },
                            { "checkBoxText", AppResources.Id_Card_CheckBox_Text },
                            { "checkBoxAction", dontShowCheckAction } });
            }
           

        }

        private void DontShowCheck() {
            // Persisted as a preference, so later loads skip the dialog.
            _applicationPreferenceService.DontShowPolicyIdCardDialog = true;
        }

        private void CloseDialog() {
            Analytics.TrackViewChange("CloseDialog", Title);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Missing keys leave the previous values in place; on first navigation these are empty
            // strings, which leads to a load from the local cache.
            if (parameters.ContainsKey("PolicySummaryId"))
            {
                _policySummaryId = parameters["PolicySummaryId"].ToString();
            }

            if (parameters.ContainsKey("PolicySourceSystem"))
            {
                _policySourceSystem = parameters["PolicySourceSystem"].ToString();
            }

            // Navigation items appear only for an id-based view of the cards. The load is then
            // started without awaiting, so this method returns before the cards arrive.
            ShouldShowNavigationItems = !string.IsNullOrWhiteSpace(_policySummaryId);
            
            // Fire and forget
            MvvmHelpers.Utils.SafeFireAndForget(LoadDataAsync(_policySummaryId));
        }

        #endregion
    }
}
