/*
 * Async set and get of string values by key; only DeleteKey is synchronous, returning a bool.
 */
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface
{
    public interface ISecureCache
    {
        Task SetSecureTextAsync(string key, string value);

        Task<string> GetSecureTextAsync(string key);

        bool DeleteKey(string key);
    }
}
