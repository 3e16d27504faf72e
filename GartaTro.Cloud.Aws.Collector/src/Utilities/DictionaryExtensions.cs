/*
 * Adds key/value pairs to an existing dictionary one at a time through Add, after rejecting null
 * arguments.
 */
using System.Collections.Generic;

namespace GartaTro.Cloud.Aws.Collector.Utilities
{
    public static class DictionaryExtensions
    {
        public static void AddRange<TKey, TValue>(this Dictionary<TKey, TValue> dictionary,
            IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            Guard.ArgumentIsNotNull(dictionary, nameof(dictionary));
            Guard.ArgumentIsNotNull(items, nameof(items));

            foreach (var item in items)
            {
                // Add throws on a key already present, leaving the pairs added before it in place,
                // so a duplicate causes a partial insert.
                dictionary.Add(item.Key, item.Value);
            }
        }
    }
}
