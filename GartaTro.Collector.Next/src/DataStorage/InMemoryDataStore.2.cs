/*
 * Keeps records in a two-level dictionary, mapping context to id to object, for the lifetime of
 * the instance. A null context or id is mapped to an empty string, so null and "" name the same
 * slot, while whitespace keys stay distinct, unlike in the filesystem store. Objects are kept as
 * given and cast back on read, without serialization.
 */
using GartaTro.Collector.Next.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.DataStorage
{
    public class InMemoryDataStore : DataStoreBase
    {
        private readonly Dictionary<string, Dictionary<string, object>> _storage;

        public InMemoryDataStore(ICollectorSessionInformation session) : base(session)
        {
            _storage = new Dictionary<string, Dictionary<string, object>>();
            Trace.Debug("Data store initialized");
        }

        public override Task SetData<T>(string context, string id, T data)
        {
            // The context entry is created even when data is null, so it then appears in
            // GetContexts.
            if (!_storage.TryGetValue(context ?? string.Empty, out var contexts))
            {
                contexts = new Dictionary<string, object>();
                _storage.Add(context ?? string.Empty, contexts);
            }

            if (data == null)
            {
                // Removing an id that is not present does nothing.
                if (contexts.TryGetValue(id ?? string.Empty, out object _))
                {
                    contexts.Remove(id ?? string.Empty);
                }
                return Task.CompletedTask;
            }

            // Replaces any earlier value for the same id.
            contexts[id ?? string.Empty] = data;

            // This is an in-memory storage but is asynchronous to allow polymorphism and Task.Wait()ing
            return Task.CompletedTask;
        }

        public override Task<T> GetData<T>(string context, string id)
        {
            if (!_storage.TryGetValue(context ?? string.Empty, out var value))
            {
                // An unknown context also returns default(T).
                return Task.FromResult(default(T));
            }

            // If the stored object is of another type, the cast below throws InvalidCastException
            // rather than returning default.
            if (!value.TryGetValue(id ?? string.Empty, out var result))
            {
                return Task.FromResult(default(T));
            }
            // A missing id returns default(T), so value types get their zero value.
            return Task.FromResult((T)result);

        }

        public override Task<IEnumerable<string>> GetDataNames(string context)
        {
            IEnumerable<string> resultsList;
            if (!_storage.TryGetValue(context ?? string.Empty, out var results))
            {
                resultsList = new List<string>();
            }
            else
            {
                // Returns the dictionary's live key collection rather than a copy.
                resultsList = results.Keys;
            }

            return Task.FromResult(resultsList);
        }

        public override Task<IEnumerable<string>> GetContexts()
        {
            // Includes contexts whose records have all been removed, since emptied context entries
            // are never dropped.
            return Task.FromResult(_storage.Keys.AsEnumerable());
        }
    }
}
