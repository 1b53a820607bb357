/*
 * Fetches chat availability by posting a ChatRequestModel to the customercommunication/chat path
 * under the base URL and taking the typed result out of its wrapper. The constructor passes the
 * rest client, logger and session store straight to BaseRestApiService, which supplies BaseUrl,
 * AccessToken, _restAPIClient and _logger.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Constants;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Core.Security;

namespace Galbera.ServicingPortal.Mobile.Core.Services.ServiceChat
{
    public class ServiceChatService : BaseRestApiService, IServiceChatService
    {
        public ServiceChatService( IRestApiClient restAPIClient,
                                ILogger logger,ISessionStore sessionStore) : base(restAPIClient,logger,sessionStore)
        {
            
        }

        public async Task<ChatAvailableResponseModel> GetChatAvailability(
                                                            ChatRequestModel chatRequest,CancellationToken token = default)
        {
            string endPoint = UriHelper.CombineUri(BaseUrl, "customercommunication", "chat");
            _logger.Log($"Fetching data form url: {endPoint}");

            try
            {
                // The reply is read as an SAResponseModel wrapping ChatAvailableResponseModel and
                // is sent with the session access token, and the caller's token is passed through
                // so the request can be cancelled.
                var response = await _restAPIClient.PostAsync<SAResponseModel<ChatAvailableResponseModel>,ChatRequestModel>(endPoint, chatRequest, AccessToken, false, true, token);
                _logger.Log($"Chat details fetched successfully: {response}");
                // A null response gives a null result rather than an exception, so callers must
                // handle null.
                return response?.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // Rethrows after logging so the caller still gets the original exception and its
                // stack trace.
                throw;
            }
        }
    }
}
