/*
 * Sends JSON requests over HTTP and turns the responses into typed models, with a local cache in
 * front of the GET overloads that take caching flags. Every public call gets a client from
 * CreateHttpClient and then goes through SendAsync. SendAsync builds a fresh request in
 * GetHttpRequest, retries once after a silent token refresh on a 401, and passes the result to
 * HandleResponse, which throws for error statuses other than 304. The caching GET overloads read
 * the cache first and use FetchResponseFromServer, which sends the cached Etag, stores new bodies
 * and publishes TryingFetchUpdatedResponse. Headers collected in _headers are shared state and go
 * out on every later request of the instance.
 */
using DryIoc;
using Essentials = Xamarin.Essentials;
using MvvmHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Polly;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Prism;
using Prism.Ioc;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient
{
    /// <summary>
    /// Each public method logs any exception it catches and rethrows it unchanged, so callers see
    /// the original exception after it has been logged.
    /// </summary>
    public class RestApiClient : IRestApiClient
    {
        /// <summary>
        /// Used only to read response and error bodies: camelCase names, local time zone, nulls
        /// skipped. Request bodies are serialized without these settings.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;
        private readonly ILogger _logger;
        private readonly ILocalCache _localCache;
        private readonly IConnectivity _connectivity;
        private readonly Prism.Events.IEventAggregator _eventAggregator;
        private readonly IHttpClientProvider _httpClientProvider;
        private readonly IB2CAuthenticationService _b2CAuthenticationService;
        /// <summary>
        /// Static, so it is shared by every instance. Only one silent token refresh runs at a time
        /// in the process, and other requests that got a 401 wait for it.
        /// </summary>
        private static readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        private readonly ISessionStore _sessionStore;
        /// <summary>
        /// GetHttpRequest copies these onto every request. Entries stay until overwritten, so a
        /// header set once is sent on all later requests of this instance. The default comparer
        /// matches keys case-sensitively.
        /// </summary>
        private readonly Dictionary<string, string> _headers =
            new Dictionary<string, string>();
        /// <summary>
        /// Keeps the injected services and builds the serializer settings. The injected session
        /// store supplies refreshed tokens in SendAsync, while GetHttpRequest resolves its own from
        /// the application container.
        /// </summary>
        public RestApiClient(
            ILogger logger, ILocalCache localCache, IConnectivity connectivity, Prism.Events.IEventAggregator eventAggregator, IHttpClientProvider httpClientProvider, IB2CAuthenticationService b2CAuthenticationService, ISessionStore sessionStore)
        {
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Local,
                NullValueHandling = NullValueHandling.Ignore
            };
            // Enums are read as their names instead of their numbers.
            _serializerSettings.Converters.Add(new StringEnumConverter());
            _logger = logger;
            _localCache = localCache;
            _connectivity = connectivity;
            _eventAggregator = eventAggregator;
            _httpClientProvider = httpClientProvider;
            _b2CAuthenticationService = b2CAuthenticationService;
            _sessionStore = sessionStore;
        }

        /// <summary>
        /// Replaces any existing value for the same key, so the dictionary holds one value per key;
        /// adding "x-request-id" twice keeps only the second value.
        /// </summary>
        public void AddHttpHeader(string key, string value)
        {
            if (_headers.ContainsKey(key))
            {
                _headers.Remove(key);
            }
            _headers.Add(key, value);
        }

        /// <summary>
        /// Applies each pair through the single-header overload, so stored values for matching keys
        /// are replaced. A null dictionary throws when its Keys are read.
        /// </summary>
        public void AddHttpHeader(IDictionary<string, string> headers)
        {
            foreach (string key in headers.Keys)
            {
                AddHttpHeader(key, headers[key]);
            }
        }

        /// <summary>
        /// Milliseconds, applied to each client in CreateHttpClient.
        /// </summary>
        public long HttpTimeOut { get; set; } = 90000;
        /// <summary>
        /// Lifetime of cached GET responses, applied when FetchResponseFromServer saves them.
        /// </summary>
        public long CacheExpiration { get; set; } = 86400000; // 1 day in milliseconds

        /// <summary>
        /// Posts the serialized model and reports the status. Non-success statuses other than 304
        /// already throw inside SendAsync, so the result is false only for a 304 Not Modified.
        /// </summary>
        public async Task<bool> PostAsync<TRequest>(string apiPath,
                                                    TRequest requestModel,
                                                    string authToken = "",
                                                    bool forceRefresh = true,
                                                    bool cacheSecurely = false,
                                                    CancellationToken cancallationToken = default)
        {
            try
            {
                // Fails before any request when the device lacks full internet access; the catch
                // below logs the exception and rethrows it.
                if (_connectivity.NetworkAccess != Essentials.NetworkAccess.Internet)
                    throw new HttpRequestException(HttpStatusCode.BadGateway, "Checkout internet connection");
                // Each call gets its own client from the provider, disposed when the call ends.
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    // Uses Json.NET's global defaults rather than _serializerSettings, so the
                    // camelCase and string-enum settings are not applied to request bodies.
                    var serializedContent = JsonConvert.SerializeObject(requestModel);
                    var response = await SendAsync(client, apiPath, HttpMethod.Post, serializedContent,null,cancallationToken).ConfigureAwait(false);
                    // The body is read only so it can be logged.
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same flow as the boolean post, but the response body is deserialized into TResponse with
        /// _serializerSettings.
        /// </summary>
        public async Task<TResponse> PostAsync<TResponse, TRequest>(string apiPath,
                                                                    TRequest requestModel,
                                                                    string authToken = "",
                                                                    bool forceRefresh = true,
                                                                    bool cacheSecurely = false,
                                                                    CancellationToken cancallationToken = default)

        {
            try
            {
                if (_connectivity.NetworkAccess != Essentials.NetworkAccess.Internet)
                    throw new HttpRequestException(HttpStatusCode.BadGateway, "Checkout internet connection");
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    var serializedContent = JsonConvert.SerializeObject(requestModel);
                    var response = await SendAsync(client, apiPath, HttpMethod.Post, serializedContent,null,cancallationToken).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    // Deserialization runs on a thread pool thread, so a large body does not hold
                    // up the calling thread.
                    return await Task.Run(() => { return JsonConvert.DeserializeObject<TResponse>(serializedResponse, _serializerSettings); });
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends the serialized model as the body of a DELETE and returns nothing. Error statuses
        /// surface as exceptions from SendAsync.
        /// </summary>
        public async Task DeleteAsync<TRequest>(string apiPath,
                                                TRequest requestModel,
                                                string authToken = "",
                                                bool forceRefresh = true,
                                                bool cacheSecurely = false,
                                                CancellationToken cancallationToken = default)
        {
            try
            {
                if (_connectivity.NetworkAccess != Essentials.NetworkAccess.Internet)
                    throw new HttpRequestException(HttpStatusCode.BadGateway, "Checkout internet connection");
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    var serializedContent = JsonConvert.SerializeObject(requestModel);
                    var response = await SendAsync(client, apiPath, HttpMethod.Delete, serializedContent,null,cancallationToken).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends a PUT with no body, so the URL alone names the target. The call fails only through
        /// the connectivity check or SendAsync's status handling.
        /// </summary>
        public async Task PutAsync(string apiPath, string authToken = "", CancellationToken cancallationToken = default)
        {
            try
            {
                if (_connectivity.NetworkAccess != Essentials.NetworkAccess.Internet)
                    throw new HttpRequestException(HttpStatusCode.BadGateway, "Checkout internet connection");
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    var response = await SendAsync(client, apiPath, HttpMethod.Put, null,null,cancallationToken).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same bodiless PUT, but the response body is deserialized into TResponse.
        /// </summary>
        public async Task<TResponse> PutAsync<TResponse>(string apiPath, string authToken = "", CancellationToken cancallationToken = default)
        {
            try
            {
                if (_connectivity.NetworkAccess != Essentials.NetworkAccess.Internet)
                    throw new HttpRequestException(HttpStatusCode.BadGateway, "Check internet connection");
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    var response = await SendAsync(client, apiPath, HttpMethod.Put, null,null,cancallationToken).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    return await Task.Run(() => { return JsonConvert.DeserializeObject<TResponse>(serializedResponse, _serializerSettings); });
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Cache-first GET. A cached value is returned at once unless forceRefresh is set, and a
        /// fresh copy is fetched in the background.
        /// </summary>
        public async Task<TResponse> GetAsync<TResponse>(string apiPath,
                                                         string authToken = "",
                                                         bool forceRefresh = false,
                                                         bool cacheSecurely = false,
                                                         CancellationToken cancallationToken = default)
            where TResponse : IResponseModel
        {
            try
            {
                // The token's audience is part of the cache key, so responses for different
                // audiences on the same path do not overwrite each other.
                var audience = JwtTokenHelper.ParseAudienceFromToken(authToken);
                var apiKeyForLocalCache = audience.Length == 0 ? apiPath : apiPath + "|" + audience;
                var response = _localCache.GetApiResponse<TResponse>(apiKeyForLocalCache, cacheSecurely);
                // The background fetch gets default instead of the caller's token, so cancelling
                // the caller does not stop the refresh. SafeFireAndForget lets it run without
                // being awaited.
                if (response != null && !forceRefresh)
                {
                    // fetch and updated the local cache in the background and return the cached  response
                    FetchResponseFromServer<TResponse, IRequestModel>(apiPath, null, response, authToken, cacheSecurely, default).SafeFireAndForget();
                    return response;
                }
                // Reached when nothing is cached or forceRefresh is true. Any cached value is
                // still passed in, so its Etag is sent and it is the fallback if the fetch fails.
                return await FetchResponseFromServer<TResponse, IRequestModel>(apiPath, null, response, authToken, cacheSecurely, cancallationToken).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same cache-first flow as the overload above, with requestModel sent as the GET body. The
        /// cache key ignores the request model, so different models on one path share one cache
        /// entry.
        /// </summary>
        public async Task<TResponse> GetAsync<TRequest, TResponse>(string apiPath,
                                                                   TRequest requestModel,
                                                                   string authToken = "",
                                                                   bool forceRefresh = false,
                                                                   bool cacheSecurely = false,
                                                                   CancellationToken cancallationToken = default)
            where TResponse : IResponseModel
        {
            try
            {
                var audience = JwtTokenHelper.ParseAudienceFromToken(authToken);
                var apiKeyForLocalCache = audience.Length == 0 ? apiPath : apiPath + "|" + audience;
                var response = _localCache.GetApiResponse<TResponse>(apiKeyForLocalCache, cacheSecurely);

                if (response != null && !forceRefresh)
                {
                    // fetch and updated the local cache in the background and return the cached  response
                    FetchResponseFromServer(apiPath, requestModel, response, authToken, cacheSecurely, default).SafeFireAndForget();
                    return response;
                }
                
                return await FetchResponseFromServer(apiPath, requestModel, response, authToken, cacheSecurely,cancallationToken).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Uncached GET. It always goes to the server, writes nothing to the cache and sends no
        /// Etag, and unlike the post and put methods it does not check connectivity first.
        /// </summary>
        public async Task<TResponse> GetAsync<TResponse>(string apiPath,
                                                         string authToken = "",
                                                         CancellationToken cancallationToken = default)
            where TResponse : IResponseModel
        {
            try
            {
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    string serializedContent = null;
                    var response = await SendAsync(client, apiPath, HttpMethod.Get, serializedContent, null, cancallationToken).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    return await Task.Run(() => { return JsonConvert.DeserializeObject<TResponse>(serializedResponse, _serializerSettings); });
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Uncached GET that sends requestModel as a JSON body when it is not null.
        /// </summary>
        public async Task<TResponse> GetAsync<TRequest, TResponse>(string apiPath,
                                                                   TRequest requestModel,
                                                                   string authToken = "",
                                                                   CancellationToken cancallationToken = default)
            where TResponse : IResponseModel
        {
            try
            {
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    string serializedContent = null;
                    if (requestModel != null)
                    {
                        serializedContent = JsonConvert.SerializeObject(requestModel);
                    }
                    var response = await SendAsync(client, apiPath, HttpMethod.Get, serializedContent, null, cancallationToken).ConfigureAwait(false);
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(serializedResponse);
                    return await Task.Run(() => { return JsonConvert.DeserializeObject<TResponse>(serializedResponse, _serializerSettings); });
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches a GET response, using the cached Etag for a conditional request, and refreshes
        /// the cache entry. The caching overloads either await it or start it in the background.
        /// </summary>
        private async Task<TResponse> FetchResponseFromServer<TResponse, TRequest>(string apiPath,
                                                                                   TRequest requestModel,
                                                                                   TResponse cachedResponse,
                                                                                   string authToken,
                                                                                   bool cacheSecurely,
                                                                                    CancellationToken cancallationToken)
            where TResponse : IResponseModel
        {
            try
            {
                using (var client = CreateHttpClient(apiPath, authToken))
                {
                    string serializedContent = null;
                    if (requestModel != null)
                    {
                        serializedContent = JsonConvert.SerializeObject(requestModel);
                    }
                    // cachedResponse?.Etag is null when nothing is cached, so no If-None-Match
                    // header is added and the server returns full content.
                    var response = await SendAsync(client, apiPath, HttpMethod.Get, serializedContent, cachedResponse?.Etag,cancallationToken).ConfigureAwait(false);
                    // HandleResponse lets 304 through, so it is handled here. The server has
                    // confirmed the cached copy, which is returned and republished without
                    // touching the cache.
                    if (response.StatusCode == HttpStatusCode.NotModified)
                    {
                        _logger.Log($"No new content available returning cahced response : {cachedResponse} ");
                        // Subscribers hear about every completed fetch, including background ones
                        // started by the cache-first path.
                        _eventAggregator.GetEvent<TryingFetchUpdatedResponse>().Publish(cachedResponse);
                        return cachedResponse;
                    }
                    var serializedResponse = await response.Content.ReadAsStringAsync();
                    _logger.Log(Environment.NewLine);
                    // Parsed only for logging. JObject.Parse accepts only a JSON object, so any
                    // other body throws into the catch below.
                    var result = JObject.Parse(serializedResponse);
                    _logger.Log(result);
                    _logger.Log(Environment.NewLine);
                    var apiResponse = await Task.Run(() =>
                    {
                        return JsonConvert.DeserializeObject<TResponse>(serializedResponse, _serializerSettings);
                    });
                    // The response header's Etag replaces whatever the body carried; without the
                    // header the deserialized value stays.
                    if (!string.IsNullOrWhiteSpace(response.Headers.ETag?.Tag))
                    {
                        apiResponse.Etag = response.Headers.ETag?.Tag;
                    }

                    // The key is rebuilt exactly as in GetAsync, so the save lands on the same
                    // entry that was read.
                    var audience = JwtTokenHelper.ParseAudienceFromToken(authToken);
                    var apiKeyForLocalCache = audience.Length == 0 ? apiPath : apiPath + "|" + audience;
                    
                    
                    // Stored for CacheExpiration milliseconds: the default 86400000 is 24 hours.
                    // cacheSecurely is passed through as given.
                    _localCache.SaveApiResponse<TResponse>(apiKeyForLocalCache, apiResponse, TimeSpan.FromMilliseconds(CacheExpiration), cacheSecurely);
                    _eventAggregator.GetEvent<TryingFetchUpdatedResponse>().Publish(apiResponse);
                    return apiResponse;
                }
            }
            catch (Exception ex)
            {
                // A failed fetch falls back to the cached copy when there is one, so errors reach
                // the caller only when nothing is cached. On the background path the returned
                // value is discarded.
                _logger.LogException(ex);
                // If any issue occured while fetching fresh result returning the cached response
                if (cachedResponse != null)
                {
                    return cachedResponse;
                }
                throw;
            }
        }

        /// <summary>
        /// Sets up the provider's client for one call: url becomes BaseAddress, and Accept, APIKey
        /// and an optional bearer token go into its default headers.
        /// </summary>
        private HttpClient CreateHttpClient(string url, string token)
        {
            var client = _httpClientProvider.GetClient();
            client.BaseAddress = new Uri(url);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!client.DefaultRequestHeaders.Contains("APIKey"))
            {
                // Added only when the client does not already carry it, so the header holds the
                // single value read from the app configuration.
                client.DefaultRequestHeaders.Add("APIKey", AppConfigurations.Instance().GetValue("APIKey"));
            }
            // A null or empty token leaves the client's Authorization header as it is.
            if (!string.IsNullOrEmpty(token))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            // HttpTimeOut is in milliseconds, so the default 90000 becomes a 90-second timeout.
            client.Timeout = TimeSpan.FromMilliseconds(HttpTimeOut);
            return client;
        }

        /// <summary>
        /// Builds a new message for each send attempt. An HttpRequestMessage can be sent only once,
        /// so the retry in SendAsync needs a fresh one.
        /// </summary>
        private HttpRequestMessage GetHttpRequest(string url,
                                                  HttpMethod method,
                                                  string content = null,
                                                  string etag = null)
        {
            var httpRequest = new HttpRequestMessage(method, url);
            // Resolved from the running Prism application's container, which requires
            // Application.Current to be a PrismApplicationBase; any other type makes the cast
            // throw.
            var sessionStore = Prism.Ioc.IContainerProviderExtensions.Resolve<ISessionStore>(((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container);
            // Written into _headers rather than onto this request alone, so the values persist for
            // the instance and are overwritten on each call. x-request-id carries the session id,
            // and X-TRACKING-ID is a new GUID for each attempt.
            AddHttpHeader("x-request-id", sessionStore.SessionId.ToString());
            AddHttpHeader("X-TRACKING-ID", Guid.NewGuid().ToString());

            // Added only when the policy number is longer than three characters. Once added, it
            // stays in _headers for later requests.
            if (App.ActivePolicyNumber.Length > 3)
                AddHttpHeader("x-request-pn", App.ActivePolicyNumber);
    
            // Every stored header is copied, including those from AddHttpHeader. Headers.Add
            // validates the names and throws for content headers such as Content-Type.
            foreach (var item in _headers)
            {
                httpRequest.Headers.Add(item.Key, item.Value);
            }
            httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Null or empty content means the request has no body.
            if (!string.IsNullOrEmpty(content))
            {
                httpRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
            }
            // If-None-Match is cleared first so exactly one tag is sent. EntityTagHeaderValue
            // expects a quoted tag, such as the Tag value taken from an earlier response's ETag
            // header.
            if (!string.IsNullOrWhiteSpace(etag))
            {
                httpRequest.Headers.IfNoneMatch.Clear();
                httpRequest.Headers.IfNoneMatch.Add(new EntityTagHeaderValue(etag));
            }
            return httpRequest;
        }

        /// <summary>
        /// Turns error statuses into exceptions with user-facing messages and reports them to
        /// analytics. Success statuses and 304 pass through without the body being read.
        /// </summary>
        private async Task HandleResponse(HttpResponseMessage response)
        {
            try
            {
                if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.NotModified)
                {
                    var badResponse = await response.Content.ReadAsStringAsync();
                    var dictionaryAnalytics = new Dictionary<string, string>();
                    dictionaryAnalytics.Add("error", badResponse);
                    // Every error status is reported with its raw body before it is mapped to an
                    // exception.
                    Analytics.ReportException(new HttpRequestException(response.StatusCode), true, dictionaryAnalytics);

                    // Both 401 and 403 map to a session timeout. A 401 only arrives here after the
                    // single retry in SendAsync has also returned 401.
                    if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new ServiceAuthenticationException("Your recent session timed out due to inactivity. Please login again.");
                    }

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new HttpRequestException(response.StatusCode, "The resource you are trying to fetch is not available.");
                    }

                    if (response.StatusCode == HttpStatusCode.BadGateway)
                    {
                        throw new HttpRequestException(response.StatusCode, "We're sorry, there seems to have been an error. Please try again.");
                    }

                    // Other statuses are expected to carry the error envelope. The first message
                    // in Meta.Errors is shown; without one, a generic text names the status, e.g.
                    // "(Http Error Code: InternalServerError)" for 500.
                    var serializedResponse = await Task.Run(() =>
                    {
                        return JsonConvert.DeserializeObject<SAResponseModel<object>>(badResponse, _serializerSettings);
                    });
                    var errorText = serializedResponse?.Meta?.Errors?.FirstOrDefault()?.Message ?? $"We're sorry, there seems to have been an error. Please try again. (Http Error Code: {response.StatusCode})";
                    throw new HttpRequestException(response.StatusCode, errorText);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown above also pass through here, so they are logged and then
                // rethrown unchanged.
                _logger.LogException(ex);
                throw;
            }

        }

        /// <summary>
        /// Sends one request with at most one retry on 401, then checks the response. The caller
        /// gets the HttpResponseMessage only when HandleResponse has not thrown.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpClient client,
                                                          string url,
                                                          HttpMethod method,
                                                          string content = null,
                                                          string etag = null,
                                                          CancellationToken cancallationToken = default,
                                                          string policyNumber=null)
        {
            try
            {
                // Only a 401 result triggers the policy. Thrown exceptions, such as timeouts, are
                // not retried.
                var response = await Policy
                .HandleResult<HttpResponseMessage>(r => r.StatusCode == HttpStatusCode.Unauthorized)
                .RetryAsync(1, async (exception, retryCount) =>
                {
                    // This hook runs before the second attempt. The lock stops concurrent
                    // refreshes from overlapping, and each waiting request still runs its own
                    // refresh once it gets the lock.
                    await _refreshLock.WaitAsync().ConfigureAwait(true);
                    try
                    {
                        var refreshResult = await _b2CAuthenticationService.RefreshTokenSilentlyAsync().ConfigureAwait(true);
                        // A failed silent refresh ends the call with
                        // ServiceAuthenticationException instead of retrying with the old token.
                        if (!refreshResult)
                        {
                            throw new ServiceAuthenticationException("Your recent session timed out due to inactivity. Please login again.");
                        }
                        // After the refresh the new token is read from the injected session store
                        // and put into the client's default headers, where the rebuilt request
                        // picks it up on the retry.
                        var authToken = _sessionStore.AccessToken;
                        if (!string.IsNullOrEmpty(authToken))
                        {
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                        }
                    }
                    finally
                    {
                        // Released in finally, so a refresh that throws does not leave other
                        // requests waiting forever.
                        _refreshLock.Release();
                    }

                })
                .ExecuteAsync(async () =>
                {
                    // Built inside the lambda so each attempt gets a fresh message and a new
                    // tracking id; the message is disposed after sending.
                    using (var request = GetHttpRequest(url, method, content, etag))
                    {
                        return await client.SendAsync(request,cancallationToken).ConfigureAwait(true);
                    }
                });
                // Runs on the final response only, so a second 401 becomes
                // ServiceAuthenticationException here.
                await HandleResponse(response);
                return response;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }
    }
}
