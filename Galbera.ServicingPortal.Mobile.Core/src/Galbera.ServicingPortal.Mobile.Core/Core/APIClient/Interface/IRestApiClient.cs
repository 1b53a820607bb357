/*
 * Typed HTTP client: AddHttpHeader sets one header or a dictionary of them, then PostAsync,
 * GetAsync, DeleteAsync and PutAsync call an API path. Each call takes an optional authToken
 * (empty by default), optional cache flags and a CancellationToken. GetAsync results must
 * implement IResponseModel, which carries an Etag.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface
{
    public interface IRestApiClient
    {
        void AddHttpHeader(string key, string value);

        void AddHttpHeader(IDictionary<string, string> headers);

        /// <summary>
        /// forceRefresh defaults to true on POST and DELETE but to false on the GET overloads that
        /// take it.
        /// </summary>
        Task<bool> PostAsync<TRequest>(
            string apiPath,
            TRequest requestModel,
            string authToken = "",
            bool forceRefresh = true,
            bool cacheSecurely = false,
            CancellationToken cancallationToken = default);

        /// <summary>
        /// Type arguments go response first here but request first in GetAsync&lt;TRequest,
        /// TResponse&gt;.
        /// </summary>
        Task<TResponse> PostAsync<TResponse, TRequest>(
            string apiPath,
            TRequest requestModel,
            string authToken = "",
            bool forceRefresh = true,
            bool cacheSecurely = false,
            CancellationToken cancallationToken = default);

        Task<TResponse> GetAsync<TResponse>(
            string apiPath,
            string authToken = "",
            bool forceRefresh = false,
            bool cacheSecurely = false,
            CancellationToken cancallationToken = default)
            where TResponse : IResponseModel;

        Task<TResponse> GetAsync<TRequest, TResponse>(
            string apiPath,
            TRequest requestModel,
            string authToken = "",
            bool forceRefresh = false,
            bool cacheSecurely = false,
            CancellationToken cancallationToken = default)
            where TResponse : IResponseModel;

        /// <summary>
        /// These two GetAsync overloads omit the cache flags. Passing a bool after authToken
        /// selects the overloads with forceRefresh and cacheSecurely instead. Named arguments must
        /// use cancallationToken as spelled.
        /// </summary>
        Task<TResponse> GetAsync<TResponse>(
            string apiPath,
            string authToken = "",
            CancellationToken cancallationToken = default)
            where TResponse : IResponseModel;

        Task<TResponse> GetAsync<TRequest, TResponse>(
            string apiPath,
            TRequest requestModel,
            string authToken = "",
            CancellationToken cancallationToken = default)
            where TResponse : IResponseModel;

        Task DeleteAsync<TRequest>(
            string apiPath,
            TRequest requestModel,
            string authToken = "",
            bool forceRefresh = true,
            bool cacheSecurely = false,
            CancellationToken cancallationToken = default);

        Task PutAsync(
            string apiPath,
            string authToken = "",
            CancellationToken cancallationToken = default);

        Task<TResponse> PutAsync<TResponse>(
            string apiPath,
            string authToken = "",
            CancellationToken cancallationToken = default);
    }
}
