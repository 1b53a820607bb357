/*
 * Keeps a cache of JSON strings in one dictionary, persisted as a single JSON blob under one
 * preferences key. The blob is loaded once in the constructor and rewritten whole after each
 * change. Each entry holds the serialized data, an optional tag and an optional UTC expiry. Reads
 * treat expired entries as absent, but those entries stay stored until they are removed, and one
 * lock guards both the dictionary and each save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Core.Security;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Xamarin.Essentials.Interfaces;

namespace Galbera.ServicingPortal.Mobile.Core.Database.Cache
{
    public class LocalCache : ILocalCache
    {
        #region Locals
        private const string PreferencesKey = "LocalCache";
        /// <summary>
        /// Expiry used by Set when no TimeSpan is given: one day from the time of the call.
        /// </summary>
        private static readonly TimeSpan DefaultExpiration = TimeSpan.FromDays(1);
        private readonly IPreferences _preferences;
        private readonly IEncryptionService _encryptionService;
        private readonly Dictionary<string, CacheEntry> _entries;
        private readonly object _lock = new object();
        #endregion

        #region Constructor
        public LocalCache(IPreferences preferences, IEncryptionService encryptionService)
        {
            _preferences = preferences;
            _encryptionService = encryptionService;
            // With no stored blob the default "{}" gives an empty dictionary; a stored "null"
            // deserializes to null, which the fallback covers.
            _entries = JsonConvert.DeserializeObject<Dictionary<string, CacheEntry>>(_preferences.Get(PreferencesKey, "{}"))
                       ?? new Dictionary<string, CacheEntry>();
        }
        #endregion

        #region Public Methods
        public void Set<T>(string key, T data, string tag = null)
        {
            Set(key, data, tag, DefaultExpiration);
        }

        public void Set<T>(string key, T data, string tag, TimeSpan timeSpan)
        {
            // Expiry is computed in UTC: a two-hour span stores now plus two hours, and later
            // reads compare that against UtcNow.
            Add(key, JsonConvert.SerializeObject(data), tag, DateTime.UtcNow.Add(timeSpan));
        }

        public void SetNeverExpire<T>(string key, T data, string tag = null)
        {
            // A null expiry means IsExpired is never true.
            Add(key, JsonConvert.SerializeObject(data), tag, null);
        }

        public void Empty(string key)
        {
            lock (_lock)
            {
                if (_entries.Remove(key))
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Returns true even for an expired entry, unlike Get, which treats such an entry as
        /// missing.
        /// </summary>
        public bool Exists(string key)
        {
            lock (_lock)
            {
                return _entries.ContainsKey(key);
            }
        }

        /// <summary>
        /// A missing key reports false, the same as a live or never-expiring entry.
        /// </summary>
        public bool IsExpired(string key)
        {
            lock (_lock)
            {
                return _entries.TryGetValue(key, out var entry) && entry.IsExpired;
            }
        }

        public void EmptyAll()
        {
            lock (_lock)
            {
                _entries.Clear();
                Save();
            }
        }

        public void EmptyExpired()
        {
            lock (_lock)
            {
                // Keys are copied to a list first, because removing from a dictionary while
                // enumerating it throws.
                foreach (var key in _entries.Where(entry => entry.Value.IsExpired).Select(entry => entry.Key).ToList())
                {
                    _entries.Remove(key);
                }
                Save();
            }
        }

        public T Get<T>(string key)
        {
            var data = GetData(key);
            // A missing or expired key gives default(T), e.g. null for classes or 0 for int.
            return data == null ? default(T) : JsonConvert.DeserializeObject<T>(data);
        }

        public void SaveApiResponse<T>(string key, T data, TimeSpan cacheExpiration, bool encrypted)
        {
            var json = JsonConvert.SerializeObject(data);
            // Only the data string is encrypted; the key and the expiry stay readable inside the
            // blob.
            Add(key, encrypted ? _encryptionService.EncryptString(json) : json, null, DateTime.UtcNow.Add(cacheExpiration));
        }

        public T GetApiResponse<T>(string key, bool encrypted)
        {
            var data = GetData(key);
            if (data == null)
            {
                return default(T);
            }
            // The encrypted flag has to match the one used when the entry was saved.
            return JsonConvert.DeserializeObject<T>(encrypted ? _encryptionService.DecryptString(data) : data);
        }
        #endregion

        #region Private Methods
        private void Add(string key, string data, string tag, DateTime? expiresAt)
        {
            lock (_lock)
            {
                // Replaces any existing entry for the key, including its data, tag and expiry.
                _entries[key] = new CacheEntry { Data = data, Tag = tag, ExpiresAt = expiresAt };
                Save();
            }
        }

        private string GetData(string key)
        {
            lock (_lock)
            {
                return _entries.TryGetValue(key, out var entry) && !entry.IsExpired ? entry.Data : null;
            }
        }

        private void Save()
        {
            _preferences.Set(PreferencesKey, JsonConvert.SerializeObject(_entries));
        }

        private class CacheEntry
        {
            public string Data { get; set; }

            public string Tag { get; set; }

            public DateTime? ExpiresAt { get; set; }

            /// <summary>
            /// Computed on each read and left out of the saved JSON.
            /// </summary>
            [JsonIgnore]
            public bool IsExpired => ExpiresAt.HasValue && ExpiresAt.Value < DateTime.UtcNow;
        }
        #endregion
    }
}
