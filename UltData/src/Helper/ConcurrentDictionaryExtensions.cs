using System.Collections.Concurrent;

namespace UltData.Helper
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Lets a ConcurrentDictionary take a collection initializer; a key already present keeps
        /// its value.
        /// </summary>
        public static void Add<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary.TryAdd(key, value);
        }
    }
}
