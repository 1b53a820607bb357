/*
 * Tracks one pending polling request for a policy and, when started, hands the work to the
 * view-store refresh manager. MarkRequestForPolling records the request kind, policy summary id
 * and an optional unique request id. Start checks ShouldStartPollingRequest, starts
 * InitiateViewStoreAsync without awaiting it, then calls Stop to clear every recorded field. A
 * separate one-second timer path polls the view-store status by track id. It publishes
 * ViewStoreRefreshPollingEvent with the unique request id once the status is neither InProgress
 * nor Pending, and it stops once the configured timeout has passed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace Galbera.ServicingPortal.Mobile.Core.Services.PollingManager
{
    public class PollingManager : IPollingManager
    {
        private readonly IPolicyService _policySummaryService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private bool _apiCallInProgress;
        private Timer _timer;
        private PollingRequest _pendingRequest;
        private string _policySummeryId;
        private string _statusTrackId;
        private string _uniqueRequestId;
        private DateTime _pollingStartTime;
        /// <summary>
        /// Read once per instance from app configuration as an int. A tick stops polling once the
        /// time since _pollingStartTime exceeds this many milliseconds.
        /// </summary>
        private readonly double _pollingTimeout = AppConfigurations.Instance().GetInt("policyPollingTimeoutInMilliSeconds");

        public PollingManager(IPolicyService policySummaryService, ILogger logger, IEventAggregator eventAggregator)
        {
            _policySummaryService = policySummaryService;
            _logger = logger;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Stops and disposes any earlier timer, restarts the timeout clock, and starts an
        /// auto-resetting timer that raises OnTimedEvent every 1000 ms.
        /// </summary>
        private void Setup()
        {
            _timer?.Stop();
            _timer?.Dispose();

            _pollingStartTime = DateTime.Now;
            _timer = new Timer(1000);
            _timer.Elapsed += OnTimedEvent;
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }

        /// <summary>
        /// Because this is async void, no exception may escape it. The catch clears the in-progress
        /// flag so that later ticks can issue the status call again.
        /// </summary>
        private async void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                _logger.Log("Tyring to fetch updates for viewstore");

                // Example: with a configured value of 60000, a tick 61 s after Setup stops polling
                // without making a status call.
                if ((DateTimeOffset.Now.Subtract(_pollingStartTime)).TotalMilliseconds > _pollingTimeout)
                {
                    Stop();
                    return;
                }

                // The timer fires every second whether or not the previous await has finished.
                // This flag keeps status calls from overlapping when one takes longer than the
                // interval.
                if (_apiCallInProgress)
                {
                    _logger.Log("Already viewstore status check api is in progress.. ");
                    return;
                }

                if (!string.IsNullOrEmpty(_statusTrackId))
                {
                    _apiCallInProgress = true;
                    var result = await _policySummaryService.GetViewStoreStatusAsync(_statusTrackId);
                    _apiCallInProgress = false;

                    // Any status other than InProgress or Pending ends polling. Subscribers
                    // receive the unique request id, which may be empty.
                    if (result != PollingStatus.InProgress && result != PollingStatus.Pending)
                    {
                        _eventAggregator.GetEvent<ViewStoreRefreshPollingEvent>().Publish(_uniqueRequestId);
                        Stop();
                    }
                }

            }
            catch (Exception ex)
            {
                _apiCallInProgress = false;
                _logger.LogException(ex);
            }
        }

        public async Task Start()
        {

            if (ShouldStartPollingRequest())
            {
                var vieStoreRefreshManager = (Application.Current as App).Container.Resolve<IViewStoreRefreshManager>();
                // The task is not awaited, and no exception handler is passed, so Start returns
                // before the refresh finishes.
                MvvmHelpers.Utils.SafeFireAndForget(vieStoreRefreshManager.InitiateViewStoreAsync(), null, false);
                // Clears the pending request, so a second Start does nothing until
                // MarkRequestForPolling is called again.
                Stop();
            }
        }

        public bool ShouldStartPollingRequest()
        {
            // True only when a request kind other than None is recorded and the policy summary id
            // is non-empty.
            return _pendingRequest != PollingRequest.None && !string.IsNullOrEmpty(_policySummeryId);
        }

        /// <summary>
        /// Resets all request state and stops the timer. The null-conditional calls skip the timer
        /// when none was ever created.
        /// </summary>
        public void Stop()
        {
            _pendingRequest = PollingRequest.None;
            _policySummeryId = "";
            _statusTrackId = "";
            _uniqueRequestId = "";
            _pollingStartTime = default;
            _timer?.Stop();
            _timer?.Dispose();
        }

        /// <summary>
        /// Overwrites any earlier request and clears the track id. The timer is not touched, so a
        /// running timer keeps ticking.
        /// </summary>
        public void MarkRequestForPolling(PollingRequest pollingRequest, string policySummeryId, string uniqueRequestId = "")
        {
            _pendingRequest = pollingRequest;
            _policySummeryId = policySummeryId;
            _statusTrackId = "";
            _uniqueRequestId = uniqueRequestId;
        }
    }
}
