/*
 * Single-method source of HttpClient instances for code that needs one.
 */
using System.Net.Http;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface
{
    public interface IHttpClientProvider
    {
        HttpClient GetClient();
    }
}
