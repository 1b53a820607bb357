/*
 * Signs users in and out against Azure AD B2C with MSAL, keeps the resulting access token in the
 * session store, and checks after sign-in that the user has at least one linked policy. Each B2C
 * user flow has its own authority, so every operation builds a fresh client for its flow; silent
 * refresh reuses the flow recorded in the session store by social sign-in. Successful sign-in
 * paths follow the same order: acquire a token, store it, remove other cached accounts where
 * applicable, verify registration, then assign a new SessionId. Failures are logged and rethrown,
 * except in refresh and the token-reading helpers, which return false or null.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Exceptions;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Extensions;
using Galbera.ServicingPortal.Mobile.Core.Services.PlatformServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Ioc;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Authentication
{
    public class B2CAuthenticationService : IB2CAuthenticationService
    {
        private readonly AzureB2CConfigurations _azureB2CConfigurations;
        private readonly ILogger _logger;
        private readonly ISessionStore _sessionStore;
        private readonly IParentWindowLocatorService _parentWindowLocatorService;
        private readonly IEventAggregator _eventAggregator;

        public B2CAuthenticationService(ILogger logger
            , ISessionStore sessionStore
            , IParentWindowLocatorService parentWindowLocatorService
            , IEventAggregator eventAggregator)

        {
            // Configuration is read once from the app-wide singleton rather than injected, so
            // later changes to it are not seen by this instance.
            _azureB2CConfigurations = AppConfigurations.Instance().AzureB2CConfigurations;
            _logger = logger;
            _sessionStore = sessionStore;
            _parentWindowLocatorService = parentWindowLocatorService;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Returns true only when a cached account exists and a token was acquired silently.
        /// Client-side and UI-required MSAL failures end the session: the store is cleared, the
        /// flow is reset to SignIn and SessionExpireEvent is published. Any other exception is only
        /// logged, and the session is kept.
        /// </summary>
        public async Task<bool> RefreshTokenSilentlyAsync()
        {
            try
            {
                // The client must use the same flow authority that issued the cached account, so
                // the flow saved at sign-in is reused here.
                var flow = _sessionStore.SignInFlow;
                var client = GetAuthenticationClient(flow);
                // Picks the last cached account even though the variable is named firstAccount;
                // with no cached account the method returns false without raising the expiry
                // event.
                var firstAccount = (await client.GetAccountsAsync()).LastOrDefault();
                if (firstAccount != null)
                {
                    var authResult = await client.AcquireTokenSilent(_azureB2CConfigurations.Scopes, firstAccount).ExecuteAsync();
                    UpdateUserInfo(authResult);
                    return true;
                }

                return false;
            }
            catch (MsalClientException msalEx)
            {
                _logger.LogException(msalEx);
                _sessionStore.ClearSession();
                _sessionStore.SignInFlow = AzureB2CConfigurations.Flow.SignIn;
                _eventAggregator.GetEvent<SessionExpireEvent>().Publish();
                return false;
            }
            catch (MsalUiRequiredException ex)
            {
                _logger.LogException(ex);
                _sessionStore.ClearSession();
                _sessionStore.SignInFlow = AzureB2CConfigurations.Flow.SignIn;
                _eventAggregator.GetEvent<SessionExpireEvent>().Publish();
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns false without contacting B2C when either credential is null or empty; every
        /// other failure, including an unlinked user, is thrown to the caller.
        /// </summary>
        public async Task<bool> SignInAsync(string username, string password)
        {
            try
            {
                var securePassword = new SecureString();

                if ((string.IsNullOrEmpty(username)) || (string.IsNullOrEmpty(password)))
                {
                    return false;
                }

                // The username/password MSAL call takes a SecureString, so the plain password is
                // copied into one character by character.
                foreach (char c in password)
                {
                    securePassword.AppendChar(c);
                }

                var result = await GetAuthenticationClient(AzureB2CConfigurations.Flow.SignIn).AcquireTokenByUsernamePassword(_azureB2CConfigurations.Scopes, username, securePassword).ExecuteAsync();
                // The token must be stored before CleanUpPreviousAccount, which reads it from the
                // session store to decide which cached accounts to keep.
                UpdateUserInfo(result);
                await CleanUpPreviousAccount();

                var isPolicyFound = await IsRegistrationCompleteAsync(result);
                if (!isPolicyFound)
                {
                    // Thrown inside the try, so it passes through the general catch below, where
                    // it is logged and rethrown.
                    throw new CustomB2CException("Policy not found", CustomB2CExceptionCode.PolicyNotFound);
                }

                _sessionStore.SessionId = Guid.NewGuid();
                return true;
            }
            catch (MsalException msalEX)
            {
                // Invalid-credential errors are rethrown without being logged; all other MSAL
                // errors are logged first.
                if (msalEX.ToString().Contains("The username or password provided in the request are invalid"))
                {
                    throw;
                }

                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Runs the sign-up flow in an embedded web view with a forced login prompt; unlike sign-in
        /// it does not remove other cached accounts.
        /// </summary>
        public async Task<bool> SignUpAsync()
        {
            try
            {
                var result = await GetAuthenticationClient(AzureB2CConfigurations.Flow.SignUp).AcquireTokenInteractive(_azureB2CConfigurations.Scopes)
                .WithPrompt(Prompt.ForceLogin)
                .WithUseEmbeddedWebView(true)
                 .WithParentActivityOrWindow(_parentWindowLocatorService.GetCurrentParentWindow())
                .ExecuteAsync();

                UpdateUserInfo(result);
                var isPolicyFound = await IsRegistrationCompleteAsync(result);
                if(!isPolicyFound)
                {
                    throw new CustomB2CException("Policy not found", CustomB2CExceptionCode.PolicyNotFound);
                }
                _sessionStore.SessionId = Guid.NewGuid();
                return true;
            }
            catch (MsalException msalEX)
            {
                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends the current access token as id_token_hint so the change-username flow can identify
        /// the signed-in user without prompting, then stores the token it returns.
        /// </summary>
        public async Task<bool> EditProfileUserNameAsync()
        {
            try
            {
                var result = await GetAuthenticationClient(AzureB2CConfigurations.Flow.ChangeUserName).AcquireTokenInteractive(_azureB2CConfigurations.Scopes)
                    .WithPrompt(Prompt.NoPrompt)
                    .WithExtraQueryParameters("id_token_hint=" + _sessionStore.AccessToken)
                    .WithUseEmbeddedWebView(true)
                    .WithParentActivityOrWindow(_parentWindowLocatorService.GetCurrentParentWindow())
                    .ExecuteAsync();
                UpdateUserInfo(result);
                return true;
            }
            catch (MsalException msalEX)
            {
                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as the username change, but against the change-password flow.
        /// </summary>
        public async Task<bool> EditProfilePasswordAsync()
        {
            try
            {
                var result = await GetAuthenticationClient(AzureB2CConfigurations.Flow.ChangePassword).AcquireTokenInteractive(_azureB2CConfigurations.Scopes)
                    .WithPrompt(Prompt.NoPrompt)
                    .WithExtraQueryParameters("id_token_hint=" + _sessionStore.AccessToken)
                    .WithUseEmbeddedWebView(true)
                    .WithParentActivityOrWindow(_parentWindowLocatorService.GetCurrentParentWindow())
                    .ExecuteAsync();
                UpdateUserInfo(result);
                return true;
            }
            catch (MsalException msalEX)
            {
                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Maps the provider to its B2C flow; an unlisted provider keeps the SignUp flow. The
        /// completion callback gets the token's newUser claim, and it runs only after the
        /// registration check passes.
        /// </summary>
        public async Task<bool> SignInUpWithSocialAsync(Enums.B2CAuthenticationSocialProvider socialProvider, Action<bool> completion)
        {
            try
            {
                var flow = AzureB2CConfigurations.Flow.SignUp;
                switch (socialProvider)
                {
                    case Enums.B2CAuthenticationSocialProvider.Facebook:
                        flow = AzureB2CConfigurations.Flow.Social_FB;
                        break;
                    case Enums.B2CAuthenticationSocialProvider.Google:
                        flow = AzureB2CConfigurations.Flow.Social_Google;
                        break;
                    case Enums.B2CAuthenticationSocialProvider.Apple:
                        flow = AzureB2CConfigurations.Flow.Social_Apple;
                        break;
                    default:
                        break;
                }
                // Saved before the interactive call so a later silent refresh builds its client
                // against this provider's authority.
                _sessionStore.SignInFlow = flow;
                var result = await GetAuthenticationClient(flow).AcquireTokenInteractive(_azureB2CConfigurations.Scopes)
                    .WithPrompt(Prompt.Consent)
                    .WithUseEmbeddedWebView(false)
                    .WithParentActivityOrWindow(_parentWindowLocatorService.GetCurrentParentWindow())
                    .ExecuteAsync();

                UpdateUserInfo(result);
                await CleanUpPreviousAccount();

                var isPolicyFound = await IsRegistrationCompleteAsync(result);
                if (!isPolicyFound)
                {
                    throw new CustomB2CException("Policy not found", CustomB2CExceptionCode.PolicyNotFound);
                }
                _sessionStore.SessionId = Guid.NewGuid();
                completion.Invoke(IsNewSignup(result));
                return true;
            }
            catch (MsalException msalEX)
            {
                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// The token returned by the reset flow is discarded; the user is signed out afterwards and
        /// must sign in again with the new password.
        /// </summary>
        public async Task<bool> ForgetPasswordAsync()
        {
            try
            {
                var result = await GetAuthenticationClient(AzureB2CConfigurations.Flow.ForgotPassword).AcquireTokenInteractive(_azureB2CConfigurations.Scopes)
                    .WithPrompt(Prompt.SelectAccount)
                    .WithUseEmbeddedWebView(true)
                    .WithParentActivityOrWindow(_parentWindowLocatorService.GetCurrentParentWindow())
                    .ExecuteAsync();

                await SignOutAsync();

                return true;
            }
            catch (MsalException msalEX)
            {
                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes every cached account, clears the session, clears the analytics user id and
        /// resets the flow to SignIn.
        /// </summary>
        public async Task SignOutAsync()
        {
            try
            {
                var client = GetAuthenticationClient(AzureB2CConfigurations.Flow.SignIn);
                var accounts = await client.GetAccountsAsync();

                // The account list is read again after each removal, so the loop ends only when
                // the cache reports no accounts.
                while (accounts.Any())
                {
                    await client.RemoveAsync(accounts.FirstOrDefault());
                    accounts = await client.GetAccountsAsync();
                }

                _sessionStore.ClearSession();
                (Xamarin.Forms.Application.Current as Prism.DryIoc.PrismApplication).Container.Resolve<Services.Analytics.IFollowAnalyticsService>().SetUserId(null);
                _sessionStore.SignInFlow = AzureB2CConfigurations.Flow.SignIn;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        IPublicClientApplication GetAuthenticationClient(AzureB2CConfigurations.Flow flow)
        {
            return PublicClientApplicationBuilder.Create(_azureB2CConfigurations.ClientId)
                 .WithIosKeychainSecurityGroup(_azureB2CConfigurations.IOSKeychainSecurityGroup)
                 .WithB2CAuthority(_azureB2CConfigurations.GetADB2CClientUrl(flow))
                 .WithRedirectUri($"msal{_azureB2CConfigurations.ClientId}://auth")
                 .Build();
        }

        /// <summary>
        /// Reads the newUser claim from the ID token payload.
        /// </summary>
        bool IsNewSignup(AuthenticationResult ar)
        {
            var isNewSignup = ParseIdToken(ar.IdToken).GetBool("newUser");
            return isNewSignup;
        }

        /// <summary>
        /// The backend's linked-policy list takes priority; when it reports none, or the request
        /// did not succeed, the extension_LinkedPolicy claim in the ID token decides.
        /// </summary>
        async Task<bool> IsRegistrationCompleteAsync(AuthenticationResult ar)
        {

            var user = ParseIdToken(ar.IdToken);

            var isLinked = await GetPolicyListCount(ar);

            if (!isLinked)
            {
                return user.GetBool("extension_LinkedPolicy");
            }

            return isLinked;
        }

        /// <summary>
        /// Calls baseUrl/policy/getlink/{UniqueId} and returns true only for a success status with
        /// a non-empty list. A non-success status yields false, while a network or parsing failure
        /// is logged and thrown.
        /// </summary>
        async Task<bool> GetPolicyListCount(AuthenticationResult ar)
        {
            var isLinked = false;
            var url = UriHelper.CombineUri(AppConfigurations.Instance().GetValue("baseUrl"),
                "policy",
                "getlink", ar.UniqueId);

            var request = new HttpRequestMessage(HttpMethod.Get, url);
            var httpClient = new HttpClient();

            try
            {
                var response = await httpClient.SendAsync(request);                

                if (response.IsSuccessStatusCode)
                {
                    var policyList = await response.Content.ReadAsAsync<IEnumerable<Models.PolicyLinkData>>();
                    if (policyList.Count() > 0)
                    {                        
                        isLinked = true;
                    }
                    else
                    {
                        isLinked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
            return isLinked;
        }

        /// <summary>
        /// Only the access token is kept; the ID token is not stored.
        /// </summary>
        void UpdateUserInfo(AuthenticationResult ar)
        {          
             _sessionStore.AccessToken = ar.AccessToken;          
        }

        JObject ParseIdToken(string idToken)
        {
            // Get the piece with actual user info
            idToken = idToken.Split('.')[1];
            // A JWT is header.payload.signature, so index 1 is the payload. A token with no dot
            // makes the indexing throw.
            idToken = Base64UrlDecode(idToken);
            return JObject.Parse(idToken);
        }

        /// <summary>
        /// Converts base64url to standard base64 and restores the padding that base64url omits
        /// before decoding as UTF-8.
        /// </summary>
        string Base64UrlDecode(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of 4: length 10 gives (4 − 2) % 4 = 2, so two '=' are added;
            // length 12 gives (4 − 0) % 4 = 0, so none are added.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            var byteArray = Convert.FromBase64String(s);
            var decoded = Encoding.UTF8.GetString(byteArray, 0, byteArray.Count());
            return decoded;
        }
        /// <summary>
        /// Runs the forgot-username flow and stores the returned token. It sets no embedded web
        /// view option, unlike the password reset.
        /// </summary>
        public async Task<bool> ForgetUsernameAsync()
        {
            try
            {
                var result = await GetAuthenticationClient(AzureB2CConfigurations.Flow.ForgotUserName).AcquireTokenInteractive(_azureB2CConfigurations.Scopes)
                    .WithPrompt(Prompt.SelectAccount)
                    .WithParentActivityOrWindow(_parentWindowLocatorService.GetCurrentParentWindow())
                    .ExecuteAsync();
                UpdateUserInfo(result);

                return true;
            }
            catch (MsalException msalEX)
            {
                _logger.LogException(msalEX);
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Decodes the stored access token's payload and reads its idp claim. An empty value or
        /// LocalAccount means a local account, and any other value means a social provider. Any
        /// parsing failure is logged and treated as not social.
        /// </summary>
        public bool IsSocialSignin()
        {
            try
            {
                var email = ParseIdToken(_sessionStore?.AccessToken).GetString("idp");

                if (email == "") return false;

                return !email.Equals("LocalAccount");
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the stored token is missing or cannot be decoded.
        /// </summary>
        public string GetEmailFromAccessToken()
        {
            try
            {
                return ParseIdToken(_sessionStore?.AccessToken).GetString("email");
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps only cached accounts whose HomeAccountId.ObjectId contains the value taken from
        /// the current token and removes all others. It must run after the new token is stored.
        /// </summary>
        public async Task CleanUpPreviousAccount()
        {
            var token = _sessionStore.AccessToken;
           string sub = JwtTokenHelper.ParseAudienceFromToken(token);

            var client = GetAuthenticationClient(AzureB2CConfigurations.Flow.SignIn);

            var accounts = await client.GetAccountsAsync();

            foreach (var account in accounts)
            {
                if (!account.HomeAccountId.ObjectId.Contains(sub))
                {
                    await client.RemoveAsync(account);
                }
            }
        }
    }
}
