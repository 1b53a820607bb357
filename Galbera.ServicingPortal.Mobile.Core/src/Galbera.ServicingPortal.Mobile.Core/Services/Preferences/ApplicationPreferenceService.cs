/*
 * Exposes three user preferences as properties backed by the local cache. Each is stored under a
 * fixed key with no expiry, so it persists until overwritten, and each read returns whatever Get
 * yields for that key.
 */
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Preferences
{
    public class ApplicationPreferenceService : IApplicationPreferenceService
    {
        private readonly ILocalCache _localCache;

        public ApplicationPreferenceService(ILocalCache localCache)
        {
            _localCache = localCache;
        }
        public bool RememberMe
        {
            get => _localCache.Get<bool>("RememberMe");
            set => _localCache.SetNeverExpire("RememberMe", value);
        }

        public Theme CurrrentTheme
        {
            // The key keeps the property's triple-r spelling. Changing the string would orphan
            // theme values already stored under it.
            get => _localCache.Get<Theme>("CurrrentTheme");
            set => _localCache.SetNeverExpire("CurrrentTheme", value);
        }

        public bool DontShowPolicyIdCardDialog
        {
            get => _localCache.Get<bool>("DontShowPolicyIdCardDialog");
            set => _localCache.SetNeverExpire("DontShowPolicyIdCardDialog", value);
        }
    }
}
