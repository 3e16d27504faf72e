/*
 * Process-wide key/value store for workload data. Upsert overwrites any existing value, and
 * GetValue returns null for a missing key.
 */
using System.Collections.Concurrent;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public static class WorkloadsDataContext
    {
        static ConcurrentDictionary<string, object> _contextStoreWorkloads = new ConcurrentDictionary<string, object>();
        /// <summary>
        /// A null key makes either call throw ArgumentNullException.
        /// </summary>
        public static void Upsert(string name, object value)
        {
            _contextStoreWorkloads.AddOrUpdate(name, value, (key, oldValue) => value);
        }
        public static object GetValue(string key)
        {
            _contextStoreWorkloads.TryGetValue(key, out var value);
            return value;
        }
    }
}
