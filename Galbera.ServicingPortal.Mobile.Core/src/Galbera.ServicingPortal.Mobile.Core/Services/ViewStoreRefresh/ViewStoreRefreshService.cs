/*
 * Wraps the two view-store REST calls used by the refresh manager. A PUT to refresh/linkedpolicy
 * queues a refresh and returns its details, and a GET to policy/refreshqueue/status/{trackId}
 * reports its progress. Both unwrap the SAResponseModel envelope's Result. Unlike the other
 * services, both log errors and rethrow them, so the manager's catch blocks decide the outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ViewStoreRefresh
{
    public class ViewStoreRefreshService : BaseRestApiService, IViewStoreRefreshService
    {
        public ViewStoreRefreshService(
            IRestApiClient restAPIClient,
            ILogger logger,
            ISessionStore sessionStore) : base(restAPIClient, logger, sessionStore)
        {

        }

        public async Task<ViewStoreRefreshModel> RefreshViewStore(CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "refresh", "linkedpolicy");
            _logger.Log("Fetching data form url: " + url);

            try
            {
                var data = await _restAPIClient.PutAsync<SAResponseModel<ViewStoreRefreshModel>>(url, AccessToken, token);
                _logger.Log("Added Refresh Viewstore Request");
                // A null response gives a null model, which the manager treats as a missing track
                // id.
                return data?.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }

        }

        public async Task<ViewStoreStatusModel> CheckViewStoreStatusAsync(string trackId, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", "refreshqueue", "status", trackId);

            _logger.Log("Checking viewstore refresh status at url: " + url);

            try
            {
                // Passes true where the other services pass forceRefresh, so each poll requests
                // the status again.
                var data = await _restAPIClient.GetAsync<SAResponseModel<ViewStoreStatusModel>>(url, AccessToken, true, false, token);
                _logger.Log("Viewstore Refresh Check...");
                // Unlike RefreshViewStore, a null response throws here. The manager catches that
                // and stops with an error.
                return data.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // A bare throw keeps the original stack trace for the caller's handler.
                throw;
            }
        }
    }
}
