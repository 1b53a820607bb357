/*
 * Runs a payment from start to result. InitiatePaymentAsync clears the cached billing home data,
 * refreshes the sign-in token, gets a track id from the billing service and then starts a
 * one-second timer. OnTimedEvent polls the payment status with that id until it reports success or
 * failure, or the polling window runs out. The timer, track id, start time and the in-progress and
 * screen-timeout flags are shared between these methods, and Stop resets the track id, start time
 * and timer. Outcomes are raised through the events on the main thread, and a success or failure
 * also empties cached billing data.
 */
using System;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Essentials;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Timer = System.Timers.Timer;

namespace Galbera.ServicingPortal.Mobile.Core.Services.BillingPayment
{
    public class PaymentManager : IPaymentManager
    {
        /// <summary>
        /// Success passes the confirmation number. The error event reuses the same delegate type
        /// but passes a message instead.
        /// </summary>
        public event NotifyProcessCompletionWithSucess PaymentProcessCompletedWithSuccess; // ConfNumber 
        public event NotifyProcessCompletionWithSucess PaymentProcessCompletedWithError; // Error
        public event NotifyProcessTimeout PaymentProcessTimeout;
        /// <summary>
        /// While true, each tick returns before any timeout check, but _pollingStartTime does not
        /// move, so paused time still counts. For example, unpausing 130 seconds after Setup ends
        /// polling with a timeout on the next tick.
        /// </summary>
        public bool PausePaymentPolling { get; set; }

        private readonly IBillingPaymentService _billingPaymentService;
        private readonly ILogger _logger;
        private readonly IB2CAuthenticationService _b2CAuthenticationService;
        /// <summary>
        /// Set around the status call so that ticks arriving while it is still awaited skip polling
        /// instead of overlapping it.
        /// </summary>
        private bool _apiCallInProgress = false;
        /// <summary>
        /// The total polling window, 120000 ms or two minutes from Setup, after which polling stops
        /// with a timeout.
        /// </summary>
        private readonly double _pollingTimeout = 120000;
        /// <summary>
        /// After 60000 ms the timeout event is raised once, guarded by _isscreenTimeout, while
        /// polling continues until _pollingTimeout.
        /// </summary>
        private readonly double _screenTimeout = 60000;
        private Timer _timer;
        private string _statusTrackId;
        private DateTime _pollingStartTime;
        private bool _isscreenTimeout = false;

        public PaymentManager(IBillingPaymentService billingPaymentService, ILogger logger, IB2CAuthenticationService b2CAuthenticationService)
        {
            this._billingPaymentService = billingPaymentService;
            this._logger = logger;
            this._b2CAuthenticationService = b2CAuthenticationService;
        }

        private void Setup()
        {
            // Stops and disposes any earlier timer so that a second payment does not leave two
            // timers polling.
            _timer?.Stop();
            _timer?.Dispose();

            _pollingStartTime = DateTime.Now;
            _timer = new Timer(1000);
            _timer.Elapsed += OnTimedEvent;
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread each second, which is why the events are marshalled through
        /// MainThread. The checks run in order: pause, total timeout, screen timeout, in-progress
        /// guard, then the status call. At 61 s the screen timeout fires and that tick skips
        /// polling. Later ticks poll again, and past 120 s Stop runs and PaymentProcessTimeout is
        /// raised a second time.
        /// </summary>
        private async void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (PausePaymentPolling)
                    return;
                // Timer exceeds
                if (DateTimeOffset.Now.Subtract(_pollingStartTime).TotalMilliseconds > _pollingTimeout)
                {
                    Stop();

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        PaymentProcessTimeout?.Invoke();
                    });
                    return;
                }

                // Go to home screen
                if (DateTimeOffset.Now.Subtract(_pollingStartTime).TotalMilliseconds > _screenTimeout && !this._isscreenTimeout)
                {
                    this._isscreenTimeout = true;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        PaymentProcessTimeout?.Invoke();
                    });
                    return;
                }

                // Rest API Is One More Call : when previos is processing 
                if (_apiCallInProgress)
                {
                    _logger.Log("Already payment status check api is in progress.. ");
                    return;
                }

                if (string.IsNullOrEmpty(_statusTrackId) == false)
                {
                    _apiCallInProgress = true;
                    var status = await _billingPaymentService.CheckPaymentStatusAsync(_statusTrackId);
                    _apiCallInProgress = false;

                    _logger.Log("Payment status is " + status.PaymentStatus);

                    // stop polling API :)
                    if (status.PaymentPollingStatus == PollingStatus.Success)
                    {
                        _logger.Log("Payment Succeed...");
                        Stop();

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            PaymentProcessCompletedWithSuccess?.Invoke(status.ConfirmationNumber);
                            ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IEventAggregator>().GetEvent<PaymentProcessingEvent>().Publish(null);
                        });

                        // A success empties both the payment history and the billing home caches,
                        // so the next reads fetch fresh data.
                        var localCache = ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<ILocalCache>();
                        localCache.Empty(CacheKeyConstants.PaymentHistoryCacheKey);
                        localCache.Empty(CacheKeyConstants.BillingHomeCacheKey);


                    }

                    // Payment Error 
                    if (status.PaymentPollingStatus == PollingStatus.Failure)
                    {
                        _logger.Log("Payment Failure...");
                        var localCache = ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<ILocalCache>();
                        //clear old cached data to show other status, Payment was Failed
                        localCache.Empty(CacheKeyConstants.BillingHomeCacheKey);

                        Stop();

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            PaymentProcessCompletedWithError?.Invoke(status.Message ?? "Error in payment processing.");
                            ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IEventAggregator>().GetEvent<PaymentProcessingEvent>().Publish(status.Message ?? "Error in payment processing.");
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Resets the guard so that one failed status call does not block every later tick.
                // The exception is only logged, and polling continues.
                _apiCallInProgress = false;
                _logger.LogException(ex);
            }
        }

        public void Stop()
        {
            // Clearing the track id makes any later tick skip the status call.
            _statusTrackId = "";
            _pollingStartTime = default(DateTime);
            _timer?.Stop();
            _timer?.Dispose();
        }



        /// <summary>
        /// Because this is async void, callers cannot await it. Every failure, including a failed
        /// token refresh, is reported through PaymentProcessCompletedWithError with the exception
        /// message instead of being thrown.
        /// </summary>
        public async void InitiatePaymentAsync(string PolicySummaryId, string PaymentMappingId, double amount, string policyNumber)
        {
            try
            {
                // Resets per-payment state left by a previous run, so the screen timeout can fire
                // again and polling starts unpaused.
                this._isscreenTimeout = false;

                PausePaymentPolling = false;

                ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<ILocalCache>().Empty(CacheKeyConstants.BillingHomeCacheKey);
                _logger.Log("Refreshing token...");
                await _b2CAuthenticationService.RefreshTokenSilentlyAsync();

                _logger.Log("Initiating Payment for policy => " + policyNumber);
                var statusTrackId = await _billingPaymentService.InitiatePaymentAsync(PolicySummaryId, PaymentMappingId, amount);
                _statusTrackId = statusTrackId;

                // An empty id from the service means initiation failed, and the timer is never
                // started.
                if (string.IsNullOrEmpty(_statusTrackId))
                {
                    _logger.Log("There is some problem in initiating the payment...");
                    PaymentProcessCompletedWithError?.Invoke("There is some problem in initiating the payment...");
                    return;
                }

                // Started only after _statusTrackId is set, so the first tick already has an id to
                // poll with.
                Setup();

            }
            catch (Exception ex)
            {
                _logger.Log(ex);
                PaymentProcessCompletedWithError?.Invoke(ex.Message);
            }
        }
    }
}
