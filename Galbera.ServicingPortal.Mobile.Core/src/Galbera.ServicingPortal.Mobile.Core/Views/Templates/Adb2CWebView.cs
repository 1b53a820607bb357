/*
 * Implements MSAL's custom web UI: AcquireAuthorizationCodeAsync opens the modal "CustomWebView"
 * page with the authorization URL and returns a task that resolves when a URL arrives through
 * CustomWebViewNavigationErrorEvent. The constructor subscribes NavigationUrl, which resolves the
 * shared completion source and closes the page. Close, or cancellation, removes the subscription.
 * Because the completion source is created once, each instance serves one authorization.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client.Extensibility;
using Prism.Events;
using Prism.Navigation;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    public class Adb2CWebView : ICustomWebUi
    {
        private readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Completed by NavigationUrl (result or exception) or by cancellation; whichever happens
        /// first decides the returned task.
        /// </summary>
        readonly TaskCompletionSource<Uri> tcs = new TaskCompletionSource<Uri>();

        public Adb2CWebView(INavigationService navigationService, IEventAggregator eventAggregator)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<CustomWebViewNavigationErrorEvent>().Subscribe(NavigationUrl);
        }

        public Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
        {
            var parameters = new NavigationParameters
            {
                {
                    "Url", authorizationUri.ToString()
                }
            };
            // TrySetCanceled returns false if the task already finished, so cancellation only
            // unsubscribes when it wins.
            cancellationToken.Register(() =>
            {
                if (tcs.TrySetCanceled())
                {
                    _eventAggregator.GetEvent<CustomWebViewNavigationErrorEvent>().Unsubscribe(NavigationUrl);
                }
            });
            // Not awaited: the caller waits on tcs.Task, not on the navigation.
            _navigationService.NavigateAsync("CustomWebView", parameters, useModalNavigation: true, animated: true);
            return tcs.Task;
        }

        private void NavigationUrl(string url)
        {
            // A null URL fails the task with a generic exception.
            if (url == null)
            {
                tcs.SetException(new Exception("Unknown Error!"));
                Close();
                return;
            }

            var uri = new Uri(url);
            // A substring test on the query: "?code=abc&state=x" sets the result with the full
            // URI.
            if (uri.Query.Contains("code="))
            {
                tcs.SetResult(uri);
                Close();
            }

            if (uri.Query.Contains("error="))
            {
                tcs.SetException(new Exception(uri.Query));
                Close();
            }
        }

        /// <summary>
        /// Unsubscribing first stops further event URLs reaching the completed source; GoBackAsync
        /// then pops the modal page.
        /// </summary>
        private void Close()
        {
            _eventAggregator.GetEvent<CustomWebViewNavigationErrorEvent>()
                .Unsubscribe(NavigationUrl);

            _navigationService.GoBackAsync();
        }
    }
}
