/*
 * Authentication: sign-in, sign-up, profile edits, recovery flows and silent refresh each return
 * Task<bool>. SignOutAsync and CleanUpPreviousAccount return a plain Task, while IsSocialSignin
 * and GetEmailFromAccessToken answer synchronously.
 */
using Galbera.ServicingPortal.Mobile.Core.Enums;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Authentication
{
    public interface IB2CAuthenticationService
    {
        Task<bool> RefreshTokenSilentlyAsync();

        Task<bool> SignInAsync(string username, string password);

        Task<bool> SignUpAsync();
        Task<bool> EditProfileUserNameAsync();
        Task<bool> EditProfilePasswordAsync();

        /// <summary>
        /// This method returns a bool and also takes a completion callback, so callers can observe
        /// the result through either.
        /// </summary>
        Task<bool> SignInUpWithSocialAsync(B2CAuthenticationSocialProvider socialProvider, Action<bool> completion);

        Task<bool> ForgetPasswordAsync();

        Task<bool> ForgetUsernameAsync();

        Task SignOutAsync();

        bool IsSocialSignin();

        string GetEmailFromAccessToken();

        Task CleanUpPreviousAccount();

    }
}
