/*
 * Wraps the policy endpoints of the REST API and keeps a locally saved set of ID cards. Each
 * remote call builds a URL under BaseUrl, logs it, calls the client with the session AccessToken
 * and unwraps Result from the response envelope; on an exception it logs and rethrows. Link and
 * de-link clear local cache entries only after the server call returns, and de-link also drops the
 * saved ID cards of that policy. Saved cards live as one list under one key with no expiry, and
 * every write reads the whole list, changes it and writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Policy
{
    public class PolicyService : BaseRestApiService, IPolicyService
    {
        /// <summary>
        /// A single key holds the whole list of saved ID cards, and every local ID card read and
        /// write goes through it.
        /// </summary>
        private const string IdCardsCacheKey = "SavedPolicyIdCards";
        private readonly ILocalCache _localCache;

        public PolicyService(IRestApiClient restAPIClient, ILogger logger, ISessionStore sessionStore, ILocalCache localCache) : base(restAPIClient, logger, sessionStore)
        {
            _localCache = localCache;
        }

        /// <summary>
        /// forceRefresh is passed straight to the client's refresh argument. A null response or
        /// Result yields an empty list.
        /// </summary>
        public async Task<IList<PolicySummaryModel>> GetPolicySummaryAsync(CancellationToken token, bool forceRefresh = false)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", "summary");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<List<PolicySummaryModel>>>(url, AccessToken, forceRefresh, true, token);
                _logger.Log($"Policy summary fetched succcesfully: {data}");
                return data?.Result ?? new List<PolicySummaryModel>();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<PolicyDetailsModel> GetPolicyDetailsAsync(string policyNumber, bool forceRefresh = false, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", policyNumber, "details");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<PolicyDetailsModel>>(url, AccessToken, forceRefresh, true, token);
                _logger.Log($"Policy details fetched succcesfully: {data}");
                // Unlike the list methods, this returns null when the response or its Result is
                // null, so callers must check for it.
                return data?.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<PolicyAndVehicleCoverageModel> GetPolicyCoveragesAsync(string policyNumber, bool forceRefresh = false, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", policyNumber, "coverages");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<PolicyAndVehicleCoverageModel>>(url, AccessToken, forceRefresh, true, token);
                _logger.Log($"Policy coverages fetched succcesfully: {data}");
                // Follows the same null rule as GetPolicyDetailsAsync.
                return data?.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<bool> LinkPolicy(string policyOrClaimNumber, string phoneNumber, string emailId, DateTime? dateOfBirth, string postalCode, bool isSignUp, bool linkExisting = true, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", "link");
            _logger.Log($"Linking policy with url: {url}");

            try
            {
                var requestModel = new LinkPolicyRequestModel();
                // Picks the link type from the first non-empty input: a policy or claim number
                // gives 1, otherwise a phone number gives 2, otherwise 3. For example, an empty
                // policy number with a phone number and an email gives 2. All fields are still
                // sent whatever the choice.
                requestModel.LinkedByValue = !string.IsNullOrEmpty(policyOrClaimNumber) ? 1 : !string.IsNullOrEmpty(phoneNumber) ? 2 : 3;
                requestModel.PolicyNumber = policyOrClaimNumber;
                requestModel.PhoneNumber = phoneNumber;
                requestModel.Email = emailId;
                requestModel.Dob = dateOfBirth;
                requestModel.ZipCode = postalCode;
                // The response is read as a bool envelope, and a null response or Result counts as
                // false. Exceptions from the client are logged and rethrown instead.
                var response = await _restAPIClient.PostAsync<SAResponseModel<bool>, LinkPolicyRequestModel>(url, requestModel, AccessToken, true, false, token);
                _logger.Log("user linked the policy succesfully");
                // The summary cache entry is cleared only after the POST returns; if the POST
                // throws, the entry stays.
                _localCache.Empty(CacheKeyConstants.PolicySummaryCacheKey);
                return response?.Result ?? false;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<bool> DeLinkPolicy(string policyNumber, bool forceRefresh = true, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", "link");
            _logger.Log($"Removing policy with url: {url}");

            try
            {
                var requestModel = new LinkPolicyRequestModel();
                requestModel.PolicyNumber = policyNumber;
                // Sends the policy number in the DELETE body. The caller's forceRefresh goes to
                // the client and defaults to true here.
                await _restAPIClient.DeleteAsync<LinkPolicyRequestModel>(url, requestModel, AccessToken, forceRefresh, false, token);
                _logger.Log("user removed the policy succesfully");
                // Cleanup runs only after the DELETE succeeds: the summary and billing home
                // entries are cleared and the policy's saved ID cards are dropped. The method then
                // returns true, so failure is signalled only by an exception.
                _localCache.Empty(CacheKeyConstants.PolicySummaryCacheKey);
                _localCache.Empty(CacheKeyConstants.BillingHomeCacheKey);
                DeleteIdCardsForPolicy(policyNumber);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<string> GetTrackIdForPolicyRefreshAsync(int policySummaryId, PollingRequest pollingRequest, CancellationToken token = default)
        {
            // The URL is refresh/{policySummaryId}/ followed by pollingRequest's ToString text,
            // sent as a PUT with no body. The returned TrackId is what GetViewStoreStatusAsync
            // takes.
            var url = UriHelper.CombineUri(BaseUrl, "refresh", $"{policySummaryId}", pollingRequest.ToString());
            _logger.Log($"Requesting policy refresh with url: {url}");

            try
            {
                var data = await _restAPIClient.PutAsync<SAResponseModel<ViewStoreRefreshModel>>(url, AccessToken, token);
                // A missing response, Result or TrackId becomes an empty string, not null.
                return data?.Result?.TrackId ?? string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public async Task<PollingStatus> GetViewStoreStatusAsync(string trackId, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", "refreshqueue", "status", trackId);
            _logger.Log($"Checking viewstore refresh status at url: {url}");

            try
            {
                // Always passes true where other calls pass forceRefresh, so each poll requests a
                // refresh.
                var data = await _restAPIClient.GetAsync<SAResponseModel<ViewStoreStatusModel>>(url, AccessToken, true, false, token);
                // GetStatus maps the payload to a PollingStatus; a missing response or Result
                // gives PollingStatus.None.
                return data?.Result?.GetStatus() ?? PollingStatus.None;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public IList<PolicyIDCardModel> GetPolicyIDCardsFromLocalCache()
        {
            // Reads the saved list synchronously; when nothing has been saved yet, the result is
            // an empty list.
            return _localCache.Get<List<PolicyIDCardModel>>(IdCardsCacheKey) ?? new List<PolicyIDCardModel>();
        }

        public async Task<IList<PolicyIDCardModel>> GetPolicyIDCardsAsync(string policyNumber, bool forceRefresh = false, CancellationToken token = default)
        {
            var url = UriHelper.CombineUri(BaseUrl, "policy", policyNumber, "idcards");
            _logger.Log($"Fetching data form url: {url}");

            try
            {
                // Returns the server's cards for one policy without touching the saved list;
                // saving is a separate SaveIdCard call.
                var data = await _restAPIClient.GetAsync<SAResponseModel<List<PolicyIDCardModel>>>(url, AccessToken, forceRefresh, true, token);
                _logger.Log($"Policy ID cards fetched succcesfully: {data}");
                return data?.Result ?? new List<PolicyIDCardModel>();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        public bool IdAnyCardExistLocally()
        {
            return GetPolicyIDCardsFromLocalCache().Any();
        }

        public bool IdCardExistLocally(string cardId)
        {
            return GetPolicyIDCardsFromLocalCache().Any(card => card.CardId == cardId);
        }

        public bool SaveIdCard(PolicyIDCardModel card)
        {
            // Replaces any saved card with the same CardId, so one id never has two entries. The
            // new card goes to the end; for example, saved [A, B] plus a new A gives [B, A].
            var cards = GetPolicyIDCardsFromLocalCache().Where(item => item.CardId != card.CardId).ToList();
            cards.Add(card);
            _localCache.SetNeverExpire(IdCardsCacheKey, cards);
            return true;
        }

        public bool DeleteIdCard(string cardId)
        {
            var cards = GetPolicyIDCardsFromLocalCache().ToList();
            var removed = cards.RemoveAll(card => card.CardId == cardId) > 0;
            // The list is written back even when nothing matched. The return value reports whether
            // at least one card was removed.
            _localCache.SetNeverExpire(IdCardsCacheKey, cards);
            return removed;
        }

        public bool DeleteIdCardsForPolicy(string policyNumber)
        {
            var cards = GetPolicyIDCardsFromLocalCache().ToList();
            // Works like DeleteIdCard but matches on PolicyNumber, so every saved card of that
            // policy goes. DeLinkPolicy calls this.
            var removed = cards.RemoveAll(card => card.PolicyNumber == policyNumber) > 0;
            _localCache.SetNeverExpire(IdCardsCacheKey, cards);
            return removed;
        }

        public async Task SyncIdCards(bool forceRefresh = true, CancellationToken token = default)
        {
            var savedCards = GetPolicyIDCardsFromLocalCache();
            // With nothing saved there is nothing to sync, so no request is made.
            if (!savedCards.Any())
            {
                return;
            }

            var url = UriHelper.CombineUri(BaseUrl, "policy", "idcards");
            _logger.Log($"Syncing saved ID cards from url: {url}");

            try
            {
                var data = await _restAPIClient.GetAsync<SAResponseModel<List<PolicyIDCardModel>>>(url, AccessToken, forceRefresh, true, token);
                var currentCards = data?.Result ?? new List<PolicyIDCardModel>();
                // Keeps the server cards whose CardId was saved, replacing local copies with
                // server data and dropping saved cards the server no longer returns. For example,
                // saved {A, B} and server {B, C} leave {B}; unsaved cards like C are not added.
                var cards = currentCards.Where(card => savedCards.Any(saved => saved.CardId == card.CardId)).ToList();
                // The list is written only after a successful fetch; if the fetch throws, the
                // saved list is unchanged.
                _localCache.SetNeverExpire(IdCardsCacheKey, cards);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }
    }
}
