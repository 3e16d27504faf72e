/*
 * Abstract base for stores that keep typed values by context and id. Subclasses implement storage,
 * lookup and listing, and the context-free SetData and GetData forward with a null context. The
 * constructor keeps the session and builds a trace tagged DataStore.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.DataStorage
{
    public abstract class DataStoreBase : RuntimeObjectBase, IDataStore
    {
        public abstract Task SetData<T>(string context, string id, T data);
        public abstract Task<T> GetData<T>(string context, string id);
        public abstract Task<IEnumerable<string>> GetDataNames(string context);
        public abstract Task<IEnumerable<string>> GetContexts();
        
        protected ICollectorSessionInformation Session { get; }
        protected ITrace Trace { get; }

        protected DataStoreBase(ICollectorSessionInformation session) : base("DataStore", null)
        {
            Session = session;
            Trace = new ContextLogger(session?.Log, "DataStore");
        }

        public Task SetData<T>(string id, T data)
        {
            // Subclasses receive a null context for every context-free call, so their SetData and
            // GetData must accept it.
            return SetData<T>(null, id, data);
        }

        public Task<T> GetData<T>(string id)
        {
            return GetData<T>(null, id);
        }
    }
}
