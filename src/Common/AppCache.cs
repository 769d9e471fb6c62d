using System;
using Microsoft.Extensions.Caching.Memory;

namespace AlsaNex.Common
{
    /// <summary>
    /// App-wide in-memory cache with absolute expiry; safe to use from background threads.
    /// </summary>
    public class AppCache
    {
        public static AppCache Instance { get; } = new AppCache();

        private MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// The default of T when the key is absent or has expired.
        /// </summary>
        public T Get<T>(string key)
        {
            return _cache.TryGetValue(key, out var value) ? (T)value : default(T);
        }

        public void Set<T>(string key, T value, DateTime absoluteExpiration)
        {
            _cache.Set(key, value, new DateTimeOffset(absoluteExpiration));
        }

        public void Delete(string key)
        {
            _cache.Remove(key);
        }

        public void Clear()
        {
            _cache.Compact(1.0);
        }
    }
}
