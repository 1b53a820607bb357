/*
 * Shared base for the REST services. The constructor stores the API client, logger and session
 * store. It also reads the base URL once from AppConfigurations, so a derived service keeps the
 * value that was configured when it was built.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Base
{
    public abstract class BaseRestApiService
    {
        protected readonly IRestApiClient _restAPIClient;
        protected readonly ILogger _logger;
        protected readonly ISessionStore cab;

        public string BaseUrl { get; private set; }
        /// <summary>
        /// Read from the session store on every access, so each request uses the token the store
        /// holds at call time. It is null when no store was supplied.
        /// </summary>
        public string AccessToken
        {
            get
            {
                return cab?.AccessToken;
            }
        }

        protected BaseRestApiService(IRestApiClient restAPIClient, ILogger logger,ISessionStore session)
        {
            this._restAPIClient = restAPIClient;
            this._logger = logger;
            this.cab = session;
            this.BaseUrl = AppConfigurations.Instance().GetValue("baseUrl");
        }
    }
}
