/*
 * Keeps objects in memory for the life of the instance, in a two-level dictionary keyed first by
 * context and then by id. It has the same set, get and list contract as the file-based store but
 * does no serialization, and a null context or id maps to the empty string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.DataStorage
{
    public class InMemoryDataStore : DataStoreBase
    {
        /// <summary>
        /// Values are held as object references, so a reader gets back the very instance that was
        /// stored.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, object>> _storage;

        public InMemoryDataStore(ICollectorSessionInformation session) : base(session)
        {
            _storage = new Dictionary<string, Dictionary<string, object>>();
            Trace.Debug("Data store initialized");
        }

        public override Task SetData<T>(string context, string id, T data)
        {
            // A context entry is created even when data is null, so a delete against an unknown
            // context leaves an empty context that GetContexts lists.
            if (!_storage.TryGetValue(context ?? string.Empty, out var contextStorage))
            {
                contextStorage = new Dictionary<string, object>();
                _storage.Add(context ?? string.Empty, contextStorage);
            }

            if (data is null)
            {
                if (contextStorage.TryGetValue(id ?? string.Empty, out _))
                    contextStorage.Remove(id ?? string.Empty);
            }
            else
                contextStorage[id ?? string.Empty] = data;

            return Task.CompletedTask;
        }

        public override Task<T> GetData<T>(string context, string id)
        {
            // The stored object is cast to T, so reading it back as an incompatible type throws
            // InvalidCastException.
            return _storage.TryGetValue(context ?? string.Empty, out var contextStorage) 
                ? Task.FromResult(contextStorage.TryGetValue(id ?? string.Empty, out var data) ? (T)data : default(T))
                : Task.FromResult(default(T));
        }

        public override Task<IEnumerable<string>> GetDataNames(string context)
        {
            // The live key collection is returned, so it reflects later SetData calls on that
            // context.
            var storage = _storage.TryGetValue(context ?? string.Empty, out var contextStorage)
                ? (IEnumerable<string>)contextStorage.Keys
                : new List<string>();
            return Task.FromResult(storage);
        }

        public override Task<IEnumerable<string>> GetContexts()
        {
            return Task.FromResult(_storage.Keys.AsEnumerable());
        }
    }
}
