/*
 * Runs one view-store refresh at a time and reports its outcome through three events.
 * InitiateViewStoreAsync clears the billing-home and payment-history cache entries, asks the
 * service to queue a refresh and keeps the returned track id; if there is no track id, it raises
 * the error event. Setup then either polls that track id every second, when App.KeepTrack is set,
 * or stops and reports success at once. Each tick gives up with the timeout event after 120000 ms,
 * skips while a status call is running, and stops with success or error once the status says so.
 * Handlers run on the main thread, except on the error paths inside InitiateViewStoreAsync.
 */
using System;
using System.Threading.Tasks;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh
{

    public class ViewStoreRefreshManager : IViewStoreRefreshManager
    {
        /// <summary>
        /// Guards InitiateViewStoreAsync against a second concurrent refresh. Stop clears it, and
        /// so do every error path and the timeout path.
        /// </summary>
        private bool _viewStoreRefreshInProgress;
        private ViewStoreRefreshModel _viewStoreDetails;
        private readonly IViewStoreRefreshService _viewStoreRefreshService;
        private readonly ILogger _logger;
        /// <summary>
        /// The timer fires every second whether or not the previous await has finished. This flag
        /// stops ticks from starting overlapping status calls.
        /// </summary>
        private bool _apiCallInProgress;
        private System.Timers.Timer _timer;
        private string _statusTrackId;
        private DateTime _pollingStartTime;
        public bool ViewStoreRefreshInProgress => _viewStoreRefreshInProgress;
        public event NotifyProcessCompletionWithSucess ViewStoreRefreshCompletedWithSuccess;
        public event NotifyProcessCompletionWithError ViewStoreRefreshCompletedWithError;
        public event NotifyProcessTimeout ViewStoreRefreshTimeout;
        /// <summary>
        /// Two minutes in milliseconds, measured from Setup.
        /// </summary>
        private readonly double _pollingTimeout = 120000;

        public ViewStoreRefreshManager(IViewStoreRefreshService viewStoreRefreshService, ILogger logger)
        {
            _viewStoreRefreshService = viewStoreRefreshService;
            _logger = logger;
        }

        public async Task InitiateViewStoreAsync()
        {
            try
            {
                if (_viewStoreRefreshInProgress)
                {
                    _logger.Log("ViewStore Refresh Already In Process...");
                    return;
                }
                // Set before the first await, so a second call that arrives while the refresh
                // request is pending returns early.
                _viewStoreRefreshInProgress = true;

                // The catch in OnTimedEvent does not clear this flag. Resetting it here lets the
                // new run's ticks issue status calls.
                _apiCallInProgress = false;
                # region clear cache
                var localCache = (Application.Current as App).Container.Resolve<ILocalCache>();
                localCache.Empty(CacheKeyConstants.BillingHomeCacheKey);
                localCache.Empty(CacheKeyConstants.PaymentHistoryCacheKey);
                # endregion clear cache
                _logger.Log("Initiating Viewstore Refresh");
                var viewStoreDetails = await _viewStoreRefreshService.RefreshViewStore();

                _viewStoreDetails = viewStoreDetails;
                // KeepTrack is copied to the App only when a track id came back; otherwise the App
                // keeps its previous value.
                if (_viewStoreDetails?.TrackId != null)
                {
                    _statusTrackId = _viewStoreDetails.TrackId;
                    (Application.Current as App).KeepTrack = _viewStoreDetails.KeepTrack;
                }
                else
                {
                    _statusTrackId = string.Empty;
                }

                // This check covers a null model, a null track id and an empty one. The error
                // event here is raised on the calling thread, not marshalled to the main thread.
                if (string.IsNullOrEmpty(_statusTrackId))
                {
                    _logger.Log("There is some problem in refreshing viewstore.");

                    ViewStoreRefreshCompletedWithError?.Invoke("There is some problem in refreshing viewstore...");
                    _viewStoreRefreshInProgress = false;
                    return;
                }

                // Setup reads the App.KeepTrack value set above to choose between polling and
                // immediate success.
                Setup();
            }
            catch (Exception ex)
            {
                // RefreshViewStore rethrows after logging, so service failures land here and
                // become the error event carrying the exception message.
                _logger.Log(ex);
                ViewStoreRefreshCompletedWithError?.Invoke(ex.Message);
                _viewStoreRefreshInProgress = false;
            }
        }

        /// <summary>
        /// When KeepTrack is set, replaces any old timer and starts a 1000 ms auto-reset timer.
        /// Otherwise it stops and raises success on the main thread without polling.
        /// </summary>
        private void Setup()
        {
            var appInstance = Application.Current as App;
            var keepTrack = appInstance.KeepTrack;

            if (keepTrack)
            {
                _timer?.Stop();
                _timer?.Dispose();

                _pollingStartTime = DateTime.Now;
                _timer = new System.Timers.Timer(1000);
                _timer.Elapsed += OnTimedEvent;
                _timer.AutoReset = true;
                _timer.Enabled = true;
            }
            else
            {

                Stop();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ViewStoreRefreshCompletedWithSuccess?.Invoke();
                });
            }
        }

        /// <summary>
        /// Async void timer handler. Every exception is caught and logged, then turned into Stop
        /// plus the error event.
        /// </summary>
        private async void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {


                // Example: a tick 121 s after Setup sees 121000 > 120000 ms elapsed, so polling
                // ends with the timeout event.
                if ((DateTimeOffset.Now.Subtract(_pollingStartTime)).TotalMilliseconds > _pollingTimeout)
                {
                    Stop();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        _viewStoreRefreshInProgress = false;
                        ViewStoreRefreshTimeout?.Invoke();
                    });
                    return;
                }

                if (_apiCallInProgress)
                {
                    _logger.Log("Viewstore refresh api is in progress.. ");
                    return;
                }

                if (!string.IsNullOrEmpty(_statusTrackId))
                {
                    _apiCallInProgress = true;
                    var result = await _viewStoreRefreshService.CheckViewStoreStatusAsync(_statusTrackId);
                    _apiCallInProgress = false;

                    _logger.Log("Viewstore Refresh status is " + result.Status);

                    // Only Success and Failure end polling. Any other status leaves the timer
                    // running for the next tick.
                    if (result.GetStatus() == PollingStatus.Success)
                    {
                        _logger.Log("Viewstore refresh complete...");
                        Stop();
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            ViewStoreRefreshCompletedWithSuccess?.Invoke();
                        });
                    }
                    if (result.GetStatus() == PollingStatus.Failure)
                    {
                        _logger.Log("ViewStore Refresh Failure...");
                        Stop();
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            ViewStoreRefreshCompletedWithError?.Invoke("Error in view store refresh.");
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // A failing status call ends polling at once rather than retrying on the next
                // tick.
                Stop();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ViewStoreRefreshCompletedWithError?.Invoke(ex.Message);
                });
            }
        }

        /// <summary>
        /// Marks the refresh finished, clears the track id and stops the timer. It raises no event,
        /// so each caller raises the one that fits.
        /// </summary>
        public void Stop()
        {

            _logger.Log("ViewStore Refresh Stopped...");

            _viewStoreRefreshInProgress = false;
            _statusTrackId = "";
            _pollingStartTime = default;
            _timer?.Stop();
            _timer?.Dispose();
        }
    }
}
