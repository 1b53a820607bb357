/*
 * Fetches payment history for one policy from the REST API. A 404 becomes an empty list, and every
 * other failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;
using HttpRequestException = Galbera.ServicingPortal.Mobile.Core.Core.APIClient.HttpRequestException;

namespace Galbera.ServicingPortal.Mobile.Core.Services.PaymentHistory
{
    public class PaymentHistoryServices : BaseRestApiService, IPaymentHistoryServices
    {
        public PaymentHistoryServices(IRestApiClient restAPIClient, ILogger logger, ISessionStore sessionStore) : base(restAPIClient, logger, sessionStore)
        {
        }

        // use PolicySummaryId : NOT PolicyNumber
        public async Task<List<PaymentHistoryModel>> GePaymentHistoryAsync(string policySummaryId, CancellationToken token = default(CancellationToken))
        {
            // Builds BaseUrl/payment/{id}/history; for example, id 42 gives payment/42/history.
            var url = UriHelper.CombineUri(BaseUrl, "payment", policySummaryId, "history");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                // Passes false for the refresh argument that PolicyService exposes as
                // forceRefresh, so callers here cannot request a forced refresh.
                var data = await _restAPIClient.GetAsync<SAResponseModel<List<PaymentHistoryModel>>>(url, AccessToken, false, true, token);
                // A null response or a null Result both become an empty list, so callers never
                // receive null.
                return data?.Result ?? new List<PaymentHistoryModel>();
            }
            catch (HttpRequestException httpEx) when (httpEx.HttpCode == HttpStatusCode.NotFound)
            {
                // Empty payment Data
                return new List<PaymentHistoryModel>();
            }
            catch (Exception ex)
            {
                // The 404 case is caught by the filter above and is not logged. Everything else,
                // cancellation included, is logged and rethrown with throw; so the original stack
                // trace is kept.
                _logger.LogException(ex);
                throw;
            }
        }
    }
}
