/*
 * Keeps values in process memory in a nested dictionary that maps context to id to object. Null
 * contexts and ids become the empty string, null data removes the id, and reads of missing entries
 * return default(T).
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Collector.Next.Interfaces;

namespace Collector.Next.DataStorage
{
    public class InMemoryDataStore : DataStoreBase
    {
        public InMemoryDataStore(ICollectorSessionInformation session) : base(session)
        {
            _storage = new Dictionary<string, Dictionary<string, object>>();
            Trace.Debug("Data store initialized");
        }

        public override Task SetData<T>(string context, string id, T data)
        {
            // Creates the context on first write, even when the write is a null removal, so
            // GetContexts then lists it.
            if (!_storage.TryGetValue(context ?? string.Empty, out var contextStore))
            {
                contextStore = new Dictionary<string, object>();
                _storage.Add(context ?? string.Empty, contextStore);
            }

            if (data == null)
            {
                if (contextStore.TryGetValue(id ?? string.Empty, out var _))
                {
                    contextStore.Remove(id ?? string.Empty);
                }
            }
            else
            {
                contextStore[id ?? string.Empty] = data;
            }

            return Task.CompletedTask;
        }

        public override Task<T> GetData<T>(string context, string id)
        {
            if (!_storage.TryGetValue(context ?? string.Empty, out var contextStore))
            {
                return Task.FromResult<T>(default(T));
            }

            contextStore.TryGetValue(id ?? string.Empty, out var val);
            // Values are stored as object and cast back, so a reference-type value comes back as
            // the same instance that was stored.
            return Task.FromResult(val == null ? default(T) : (T)val);
        }

        public override Task<IEnumerable<string>> GetDataNames(string context)
        {
            if (!_storage.TryGetValue(context ?? string.Empty, out var contextStore))
            {
                return Task.FromResult((IEnumerable<string>)new List<string>());
            }

            // Returns the live key collection, which reflects later writes to this context.
            return Task.FromResult((IEnumerable<string>)contextStore.Keys);
        }

        public override Task<IEnumerable<string>> GetContexts()
        {
            return Task.FromResult(_storage.Keys.AsEnumerable());
        }

        /// <summary>
        /// The outer key is the context and the inner key is the id; both use "" for null.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, object>> _storage;
    }
}
