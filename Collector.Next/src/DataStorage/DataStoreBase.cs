/*
 * Abstract base for the key-value stores below: values are addressed by a context and an id, and
 * subclasses supply the storage. The base adds id-only overloads and holds the session and a
 * logger tagged "DataStore".
 */
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Trace;
using Collector.Next.Interfaces;

namespace Collector.Next.DataStorage
{
    public abstract class DataStoreBase : RuntimeObjectBase, IDataStore
    {
        protected ICollectorSessionInformation Session { get; }

        protected ITrace Trace { get; }

        public abstract Task SetData<T>(string context, string id, T data);

        /// <summary>
        /// Passes a null context, so each store maps it to its own default context.
        /// </summary>
        public Task SetData<T>(string id, T data)
        {
            return SetData(null, id, data);
        }

        public abstract Task<T> GetData<T>(string context, string id);

        /// <summary>
        /// Uses the same null-context mapping as the id-only SetData, so the two pair up.
        /// </summary>
        public Task<T> GetData<T>(string id)
        {
            return GetData<T>(null, id);
        }

        public abstract Task<System.Collections.Generic.IEnumerable<string>> GetDataNames(string context);

        public abstract Task<System.Collections.Generic.IEnumerable<string>> GetContexts();

        protected DataStoreBase(ICollectorSessionInformation session): base("DataStore", null)
        {
            Session = session;
            Trace = new ContextLogger(session?.Log, "DataStore");
        }
    }
}
