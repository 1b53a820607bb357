/*
 * Calls the user-migration REST endpoints with the session's access token and turns every failure
 * into false rather than an exception. GetUserMigrationStatusAsync builds a
 * user/{email}/migrationstatus path and returns the model's Result flag.
 * PostUserMigrationPasswordReset posts a request model to a passwordresetstatus path, with the
 * email in the query string, and returns true once the post completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Models.RequestModels;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Base;

namespace Galbera.ServicingPortal.Mobile.Core.Services.UserMigration
{
    public class UserMigrationService : BaseRestApiService, IUserMigrationService
    {
        public UserMigrationService(
            IRestApiClient restAPIClient,
            ILogger logger,
            ISessionStore sessionStore
            ) : base(restAPIClient, logger, sessionStore)
        {

        }

        public async Task<bool> GetUserMigrationStatusAsync(string email, bool forceRefresh = true, CancellationToken token = default)
        {

            var url = UriHelper.CombineUri(BaseUrl, "user", email, "migrationstatus");

            _logger.Log("Fetching data form url: " + url);

            try
            {
                var userMigration = await _restAPIClient.GetAsync<UserMigrationStatusModel>(url, AccessToken, forceRefresh, true, token);

                _logger.Log("user migration status fetched succcesfully");

                // A null response throws a NullReferenceException here, which the catch turns into
                // false.
                return userMigration.Result;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                // Errors, including cancellation through token, are logged and reported as false.
                // Callers therefore cannot tell a failed call from a user who has not migrated.
                return false;
            }
        }

        public async Task<bool> PostUserMigrationPasswordReset(string email, bool forceRefresh = true, CancellationToken token = default)
        {

            // Unlike the status call, the email goes into the query string and is escaped with
            // Uri.EscapeDataString, so for example a plus sign becomes %2B.
            var param = $"user/migration/passwordresetstatus?emailAddress={Uri.EscapeDataString(email)}";
            var url = UriHelper.CombineUri(BaseUrl, param);

            _logger.Log("Fetching data form url: " + url);

            // A freshly constructed model is sent as the body, and no email is set on it here.
            var model = new UserMigrationRequestModel();
            try
            {
                await _restAPIClient.PostAsync(url, model, AccessToken, forceRefresh, false, token);

                _logger.Log("post user migration reset password succcesfully");

                // True only means the post did not throw; no response body is read.
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);

                return false;
            }
        }
    }
}
