/*
 * Holds the state of the current user's session. The access token goes in the secure cache, most
 * other values go in the local cache under fixed string keys, and the user profile is held only in
 * memory. Timeout checks compare the time since AppBackgroundTime with expiry minutes from app
 * configuration. ClearSession resets most of this state but leaves SessionId and SignInFlow
 * unchanged, so callers set the flow themselves.
 */
using Polly.Bulkhead;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Authentication
{
    public class SessionStore : ISessionStore
    {
        #region Locals     
        readonly ISecureCache _secureCache;
        readonly ILocalCache _localCache;
        private BillingHomeModel _userProfile;
        #endregion

        #region Constructor       

        public SessionStore(ISecureCache secureCache, ILocalCache localCache)
        {
            _secureCache = secureCache;
            _localCache = localCache;
        }

        #endregion
        public Guid SessionId { get; set; }

        /// <summary>
        /// Kept only in memory, so it is lost on restart; setting the same instance again returns
        /// early.
        /// </summary>
        public BillingHomeModel UserProfile
        {
            get
            {
                return _userProfile;
            }
            set
            {
                if (value == _userProfile)
                {
                    return;
                }
                
                _userProfile = value;


            }
        }

        /// <summary>
        /// Assigning null removes the cached entry rather than storing null.
        /// </summary>
        public ChatSession ChatSession
        {
            get
            {
                return _localCache.Get<ChatSession>("ChatSession");
            }
            set
            {
                if (value == null)
                {
                    _localCache.Empty("ChatSession");
                    return;
                }

                _localCache.Set("ChatSession", value);
            }
        }

        #region Public Methods            
       
        public string AccessToken
        {
            get
            {
                // Blocks on the async secure-cache read, so this getter is synchronous for its
                // callers.
                return _secureCache.GetSecureTextAsync("AccessToken").Result;
            }
            set
            {
                // The write is not awaited, and null is stored as an empty string, which
                // IsLoggedIn treats as signed out.
                _secureCache.SetSecureTextAsync("AccessToken", value ?? string.Empty);
            }
        }

        public bool IsLoggedIn()
        {
            return !string.IsNullOrEmpty(AccessToken);
        }

        public void ClearSession()
        {           
            _secureCache.DeleteKey("AccessToken");
            _localCache.Empty("NoAttachedPolicy");
            // Resetting to DateTime.MinValue makes the elapsed time in both timeout checks very
            // large.
            AppBackgroundTime = default;
            _localCache.Empty("ChatSession");
            _userProfile = null;
        }

        public bool NoAttachedPolicy
        {
            get
            {
                return _localCache.Get<bool>("NoAttachedPolicy");
            }
            set
            {
                _localCache.Set("NoAttachedPolicy", value);
            }
        }

        public DateTime AppBackgroundTime
        {
            get
            {
                return _localCache.Get<DateTime>("AppBackgroundTime");
            }
            set
            {
                _localCache.Set("AppBackgroundTime", value);
            }
        }

        /// <summary>
        /// Returns true when not logged in, otherwise when the configured minutes have passed since
        /// backgrounding: with sessionExpireTime 15 and 20 minutes elapsed, 15 &lt;= 20 gives true.
        /// A non-numeric config value makes Int32.Parse throw.
        /// </summary>
        public bool IsSessionTimedOut()
        {
            var diff = DateTime.Now - AppBackgroundTime;
            var diffInMinutes = diff.TotalMinutes;

            var sessionExpireTime = AppConfigurations.Instance().GetValue("sessionExpireTime");

            if(!IsLoggedIn())
            {
                return true;
            }

            return (Int32.Parse(sessionExpireTime) <= diffInMinutes);
        }

        /// <summary>
        /// Same check as IsSessionTimedOut, using chatSessionExpireTime.
        /// </summary>
        public bool IsChatSessionTimedOut()
        {
            var diff = DateTime.Now - AppBackgroundTime;
            var diffInMinutes = diff.TotalMinutes;

            var chatSessionExpireTime = AppConfigurations.Instance().GetValue("chatSessionExpireTime");

            if (!IsLoggedIn())
            {
                return true;
            }

            return (Int32.Parse(chatSessionExpireTime) <= diffInMinutes);
        }

        /// <summary>
        /// Read by silent refresh to rebuild the client against the authority that issued the
        /// cached account.
        /// </summary>
        public AzureB2CConfigurations.Flow SignInFlow
        {
            get
            {
                return _localCache.Get<AzureB2CConfigurations.Flow>("SignInFlow");
            }
            set
            {
                _localCache.Set("SignInFlow", value);
            }
        }

        #endregion
    }
}
