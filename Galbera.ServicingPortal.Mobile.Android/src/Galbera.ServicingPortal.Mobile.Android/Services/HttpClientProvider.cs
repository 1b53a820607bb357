using System.Net.Http;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Android.Services
{
    public class HttpClientProvider : IHttpClientProvider
    {
        // One handler (connection pool) for the app; callers set their own BaseAddress and headers on the client they get.
        private static readonly HttpClientHandler _handler = new HttpClientHandler();

        /// <summary>
        /// disposeHandler is false, so disposing a returned client leaves the shared handler usable
        /// for later clients.
        /// </summary>
        public HttpClient GetClient()
        {
            return new HttpClient(_handler, false);
        }
    }
}
