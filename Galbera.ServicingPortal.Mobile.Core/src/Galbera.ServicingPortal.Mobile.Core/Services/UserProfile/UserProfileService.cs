/*
 * Fetches the signed-in user's profile from the userinfo endpoint and reads the policy number from
 * the session store. GetUserProfileAsync logs any error and returns null. GetPolicyNumber does not
 * use the fetched profile but the one already held on the session, so the two match only if the
 * fetched profile is stored there.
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

namespace Galbera.ServicingPortal.Mobile.Core.Services.UserProfile
{
    public class UserProfileService : BaseRestApiService, IUserProfileService
    {
        /// <summary>
        /// A separate reference to the same session store passed to the base class, used by
        /// GetPolicyNumber.
        /// </summary>
        protected readonly ISessionStore _session;

        public UserProfileService(
            IRestApiClient restAPIClient,
            ILogger logger,
            ISessionStore sessionStore
            ) : base(restAPIClient, logger, sessionStore)
        {
            _session = sessionStore;
        }

        public async Task<UserProfileModel> GetUserProfileAsync(bool forceRefresh = true, CancellationToken token = default)
        {

            var url = UriHelper.CombineUri(BaseUrl, "userinfo");

            _logger.Log("Fetching data form url: " + url);

            try
            {
                var userProfile = await _restAPIClient.GetAsync<UserProfileModel>(url, AccessToken, forceRefresh, true, token);

                _logger.Log("user profile fetched succcesfully");

                return userProfile;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                // Null signals any failure, including cancellation, so callers must check for it
                // before use.
                return null;
            }

        }



        public string GetPolicyNumber()
        {
            // Returns null when the session holds no profile.
            return _session.UserProfile?.PolicyNumber;
        }
    }
}
