/*
 * Loads the signed-in user's payment history for one policy and exposes it to a bound view, along
 * with flags and a message for the empty case. Each appearance makes sure a cancellation source
 * exists, then starts a fetch through the billing service keyed by the profile's PolicySummaryId.
 * TryUpdatedResponse, an override of the lazy-update base, applies a pushed response by the same
 * rule as the fetch. Under that rule a non-empty list replaces PaymentHistoryList, while a null or
 * empty one turns the available flag off, the not-available flag on and sets the empty-history
 * text. Disappearing drops the cancellation source, so the next appearance creates a fresh one.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.BillingPayements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
    using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
    using Galbera.ServicingPortal.Mobile.Core.Core.Events;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Galbera.ServicingPortal.Mobile.Core.Helpers;
    using Galbera.ServicingPortal.Mobile.Core.Models;
    using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
    using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
    using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
    using Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment;

    public class PaymentHistoryViewModel : BaseLazyUpdateViewModel<SAResponseModel<List<PaymentHistoryModel>>>
    {
        private readonly IBillingPaymentService _billingPaymentServices;
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// Token source shared by the service call here. It is null between OnDisappearing and the
        /// next OnAppearing, and GetPaymentHistory reads its Token, so a fetch in that window
        /// throws and ends in the catch as an error alert.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private List<PaymentHistoryModel> _paymentHistoryList;
        private string _noPaymentHistoryMessage;
        /// <summary>
        /// Starts true while _isPaymentHistoryNotAvailable starts false, so the list state shows
        /// until a fetch or update comes back empty; nothing in this class sets the pair back.
        /// </summary>
        private bool _isPaymentHistoryAvailable = true;
        private bool _isPaymentHistoryNotAvailable;
        public CustomCommand TryAgainPaymentHistoryDataCommand { get; private set; }

        public CustomCommand ReturnToHomeCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentHistoryViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service to navigate to other screen.</param>
        /// <param name="dialogService">The dialog service to prompt popup with params.</param>
        /// <param name="logger">ILogger implementation.</param>
        public PaymentHistoryViewModel(
            INavigationService navigationService,
            IDialogService dialogService,
            ILogger logger,
            IBillingPaymentService billingPaymentService,
            ISessionStore sessionStore)
            : base(navigationService, dialogService, logger)
        {
            Title = "PaymentHistoryView";
            _billingPaymentServices = billingPaymentService;
            _sessionStore = sessionStore;
            TryAgainPaymentHistoryDataCommand = new CustomCommand(async () => await this.TryAgainPaymentHistoryData());
            ReturnToHomeCommand = new CustomCommand(async () => await this.ReturnToHome());
            // The view shows busy from construction, before the first fetch; GetPaymentHistory
            // clears it in its finally block.
            this.IsBusy = true;
            if (this._cancellationTokenSource == null)
            {
                this._cancellationTokenSource = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Called when view  not visible or active.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only the reference is dropped; OnAppearing then sees null and builds a new source
            // before the next fetch.
            this._cancellationTokenSource = null;
        }

        private async Task TryAgainPaymentHistoryData()
        {
            await this.GetPaymentHistory();
        }

        private async Task ReturnToHome()
        {
            // Message by user to select tab.
            EventAggregator.GetEvent<GoToHomeTabEvent>().Publish();
            await NavigationService.GoBackToRootAsync();
        }

        public List<PaymentHistoryModel> PaymentHistoryList
        {
            get
            {
                return this._paymentHistoryList;
            }

            set
            {
                this.SetProperty(ref this._paymentHistoryList, value, nameof(this.PaymentHistoryList));
            }
        }

        public string NoPaymentHistoryMessage
        {
            get
            {
                return this._noPaymentHistoryMessage;
            }

            set
            {
                this.SetProperty(ref this._noPaymentHistoryMessage, value, nameof(this.NoPaymentHistoryMessage));
            }
        }

        public bool IsPaymentHistoryNoAvailable
        {
            get
            {
                return this._isPaymentHistoryNotAvailable;
            }

            set
            {
                this.SetProperty(ref this._isPaymentHistoryNotAvailable, value, nameof(this.IsPaymentHistoryNoAvailable));
            }
        }

        public bool IsPaymentHistoryAvailable
        {
            get
            {
                return this._isPaymentHistoryAvailable;
            }

            set
            {
                this.SetProperty(ref this._isPaymentHistoryAvailable, value, nameof(this.IsPaymentHistoryAvailable));
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            if (this._cancellationTokenSource == null)
            {
                this._cancellationTokenSource = new CancellationTokenSource();
            }

            // Started without awaiting, so OnAppearing returns at once and the fetch finishes
            // later; exceptions from the service are caught inside GetPaymentHistory.
            this.GetPaymentHistory();
        }

        public async Task GetPaymentHistory()
        {
            // Offline exits before IsBusy is touched, so the busy flag keeps its current value,
            // which is true right after construction.
            if (this.IsOffline)
            {
                return;
            }

            try
            {
                this.IsBusy = true;
                // With no profile nothing is fetched and the current list stays; the finally block
                // still clears IsBusy.
                if (_sessionStore.UserProfile != null)
                {
                    // The policy id is sent in its string form, together with the shared token.
                    var paymentHistoryList = await _billingPaymentServices.GePaymentHistoryAsync(_sessionStore.UserProfile.PolicySummaryId.ToString(), this._cancellationTokenSource.Token);
                    if (paymentHistoryList != null && paymentHistoryList.Any())
                    {
                        this.PaymentHistoryList = paymentHistoryList;
                    }
                    else
                    {
                        // Null and empty results are treated alike, and PaymentHistoryList keeps
                        // any list it had before.
                        this.IsPaymentHistoryAvailable = false;
                        this.IsPaymentHistoryNoAvailable = true;
                        this.NoPaymentHistoryMessage = "You don’t have any payment history.";
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception from the call is shown to the user with its raw message and
                // reported to analytics.
                this.ShowErrorAlert(ex.Message);
                Analytics.ReportException(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// obj must be a SAResponseModel&lt;List&lt;PaymentHistoryModel&gt;&gt;; for any other type
        /// the as-cast yields null and reading Result throws. The base handling runs first, then
        /// the result goes through the same non-empty or empty rule as GetPaymentHistory.
        /// </summary>
        protected override void TryUpdatedResponse(IResponseModel obj)
        {
            base.TryUpdatedResponse(obj);
            var paymentHistoryList = (obj as SAResponseModel<List<PaymentHistoryModel>>).Result;
            if (paymentHistoryList != null && paymentHistoryList.Any())
            {
                this.PaymentHistoryList = paymentHistoryList;
            }
            else
            {
                this.IsPaymentHistoryAvailable = false;
                this.IsPaymentHistoryNoAvailable = true;
                this.NoPaymentHistoryMessage = "You don’t have any payment history.";
            }
        }
    }
}
