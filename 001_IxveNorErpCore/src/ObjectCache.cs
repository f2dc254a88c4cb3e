/*
 * A thread-safe, string-keyed object store backed by a ConcurrentDictionary, with no expiry of its
 * own.
 */
using System.Collections.Concurrent;

namespace IxveNor.Erp.Core {
    public class ObjectCache : IObjectCache {
        public ObjectCache() {
            Items = new ConcurrentDictionary<string, object>();
        }

        private ConcurrentDictionary<string, object> Items { get; }

        public bool HasKey(string key) {
            return Items.ContainsKey(key);
        }

        public object Get(string key) {
            // Throws KeyNotFoundException for an unknown key, so use TryGet when the key may be
            // absent.
            return Items[key];
        }

        public bool TryGet<T>(string key, out T result) {
            if (HasKey(key)) {
                // Throws InvalidCastException when the stored object is not a T.
                result = (T) Get(key);
                return true;
            }
            result = default(T);
            return false;
        }

        public void Add(string key, object entry) {
            // Overwrites an entry already stored under the key instead of throwing.
            Items[key] = entry;
        }

        public void Remove(string key) {
            object removedEntry;
            // Removing an absent key does nothing.
            Items.TryRemove(key, out removedEntry);
        }

        public void ClearCache() {
            Items.Clear();
        }
    }
}
