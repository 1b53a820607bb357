/*
 * Async wrapper over Xamarin.Essentials secure storage. Strings are stored and read by key, and
 * DeleteKey returns the storage's Remove result.
 */
using System.Threading.Tasks;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Xamarin.Essentials.Interfaces;

namespace Galbera.ServicingPortal.Mobile.Core.Database.Cache
{
    public class SecureCache : ISecureCache
    {
        private readonly ISecureStorage _secureStorage;

        public SecureCache(ISecureStorage secureStorage)
        {
            _secureStorage = secureStorage;
        }

        public Task SetSecureTextAsync(string key, string value)
        {
            return _secureStorage.SetAsync(key, value);
        }

        public Task<string> GetSecureTextAsync(string key)
        {
            // For a missing key, the task yields whatever the storage returns.
            return _secureStorage.GetAsync(key);
        }

        public bool DeleteKey(string key)
        {
            return _secureStorage.Remove(key);
        }
    }
}
