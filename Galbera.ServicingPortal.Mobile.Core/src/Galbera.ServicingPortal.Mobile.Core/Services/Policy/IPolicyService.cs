/*
 * Declares the policy contract: asynchronous retrieval of policy summaries, details and coverages,
 * policy linking and delinking, view store refresh tracking, and both synchronous and asynchronous
 * ID card operations. Most methods take an optional cancellation token. Several take a
 * forceRefresh flag whose default is false for the getters but true for DeLinkPolicy and
 * SyncIdCards.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Enums;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Policy
{
    public interface IPolicyService
    {
        /// <summary>
        /// Unlike the other methods, the token is required here and comes before forceRefresh.
        /// </summary>
        Task<IList<PolicySummaryModel>> GetPolicySummaryAsync(CancellationToken token, bool forceRefresh = false);

        Task<PolicyDetailsModel> GetPolicyDetailsAsync(string policyNumber, bool forceRefresh = false,
            CancellationToken token = default);

        Task<PolicyAndVehicleCoverageModel> GetPolicyCoveragesAsync(string policyNumber, bool forceRefresh = false,
            CancellationToken token = default);

        /// <summary>
        /// Date of birth is nullable, and linkExisting defaults to true.
        /// </summary>
        Task<bool> LinkPolicy(string policyOrClaimNumber, string phoneNumber, string emailId, System.DateTime? dateOfBirth, string postalCode, bool isSignUp,
            bool linkExisting = true, CancellationToken token = default);

        Task<bool> DeLinkPolicy(string policyNumber, bool forceRefresh = true, CancellationToken token = default);

        /// <summary>
        /// Takes the summary id as an int, unlike the string ids used elsewhere, and returns a
        /// string, the type that GetViewStoreStatusAsync accepts as its trackId.
        /// </summary>
        Task<string> GetTrackIdForPolicyRefreshAsync(int policySummaryId, PollingRequest pollingRequest,
            CancellationToken token = default);

        Task<PollingStatus> GetViewStoreStatusAsync(string trackId, CancellationToken token = default);

        IList<PolicyIDCardModel> GetPolicyIDCardsFromLocalCache();

        Task<IList<PolicyIDCardModel>> GetPolicyIDCardsAsync(string policyNumber, bool forceRefresh = false,
            CancellationToken token = default);

        bool IdAnyCardExistLocally();
        bool IdCardExistLocally(string cardId);

        bool SaveIdCard(PolicyIDCardModel card);


        bool DeleteIdCard(string cardId);

        bool DeleteIdCardsForPolicy(string policyNumber);

        Task SyncIdCards(bool forceRefresh = true, CancellationToken token = default);
    }
}
