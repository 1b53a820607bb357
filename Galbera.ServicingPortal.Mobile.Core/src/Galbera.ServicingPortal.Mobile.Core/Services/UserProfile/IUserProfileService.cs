/*
 * Declares a user profile contract with an asynchronous profile fetch, where forceRefresh defaults
 * to true, and a synchronous policy number getter.
 */
using System.Threading;
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Services.UserProfile
{
    public interface IUserProfileService
    {
        Task<UserProfileModel> GetUserProfileAsync(bool forceRefresh = true,
            CancellationToken token = default);

        string GetPolicyNumber();
    }
}
