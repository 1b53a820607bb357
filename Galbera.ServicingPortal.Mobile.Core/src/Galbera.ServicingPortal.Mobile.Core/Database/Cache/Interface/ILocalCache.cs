/*
 * Key-based local cache: Set stores a value with an optional tag and lifetime, and SetNeverExpire
 * stores one without expiry. Get, Exists and IsExpired read entries back, while Empty, EmptyAll
 * and EmptyExpired remove them.
 */
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface
{
    public interface ILocalCache
    {
        void Set<T>(string key, T data, string tag = null);

        void Set<T>(string key, T data, string tag, TimeSpan timeSpan);

        void SetNeverExpire<T>(string key, T data, string tag = null);

        void Empty(string key);

        bool Exists(string key);

        bool IsExpired(string key);

        void EmptyAll();

        void EmptyExpired();

        T Get<T>(string key);

        void SaveApiResponse<T>(string key, T data, TimeSpan cacheExpiration, bool encrypted);

        T GetApiResponse<T>(string key, bool encrypted);
    }
}
