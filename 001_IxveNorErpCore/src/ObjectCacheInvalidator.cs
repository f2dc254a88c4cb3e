/*
 * Wraps another IObjectCache and expires each entry a fixed lifetime after it was added. Add
 * records the current local time per key. HasKey and TryGet first drop the entry from the wrapped
 * cache when that time is older than the lifetime, and only then ask the wrapped cache. Remove and
 * ClearCache clear both the wrapped cache and the recorded times.
 */
using System;
using System.Collections.Concurrent;

namespace IxveNor.Erp.Core {
    public class ObjectCacheInvalidator : IObjectCache {
        public ObjectCacheInvalidator(IObjectCache cache, TimeSpan lifeTime) {
            Cache = cache;
            LifeTime = lifeTime;
            LastUpdateTimes = new ConcurrentDictionary<string, DateTime>();
        }

        private IObjectCache Cache { get; }
        private TimeSpan LifeTime { get; }
        private ConcurrentDictionary<string, DateTime> LastUpdateTimes { get; }

        public bool HasKey(string key) {
            InvalidateCacheKey(key);
            return Cache.HasKey(key);
        }

        public object Get(string key) {
            // Get applies no lifetime check. Call HasKey or TryGet first for expiry to take
            // effect.
            return Cache.Get(key);
        }

        public bool TryGet<T>(string key, out T result) {
            InvalidateCacheKey(key);
            return Cache.TryGet(key, out result);
        }

        public void Add(string key, object entry) {
            Cache.Add(key, entry);
            LastUpdateTimes[key] = DateTime.Now;
        }

        public void Remove(string key) {
            Cache.Remove(key);
            DateTime removed;
            LastUpdateTimes.TryRemove(key, out removed);
        }

        public void ClearCache() {
            Cache.ClearCache();
            LastUpdateTimes.Clear();
        }

        /// <summary>
        /// Example: with a five-minute lifetime, an entry added at time t is removed on the first
        /// HasKey or TryGet after t plus five minutes. Keys placed in the wrapped cache directly
        /// have no recorded time and never expire here.
        /// </summary>
        private void InvalidateCacheKey(string key) {
            if (LastUpdateTimes.ContainsKey(key) && DateTime.Now - LastUpdateTimes[key] > LifeTime) {
                Cache.Remove(key);
            }
        }
    }
}
