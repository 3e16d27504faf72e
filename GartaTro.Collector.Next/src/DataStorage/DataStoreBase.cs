/*
 * Sets out the shape of a data store that saves and reads values by context and id, lists the ids
 * in a context and lists the contexts. Subclasses supply the storage; the two-argument overloads
 * pass a null context, so each subclass decides what a null context means.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.DataStorage
{
    public abstract class DataStoreBase : RuntimeObjectBase, IDataStore
    {
        protected DataStoreBase(ICollectorSessionInformation session) : base("DataStore")
        {
            Session = session;
            // Log entries are tagged with DataStore.
            Trace = new GartaTro.Collector.Common.Trace.ContextLogger(session?.Log, "DataStore");
        }

        protected ICollectorSessionInformation Session { get; }

        protected ITrace Trace  {get; }
        public abstract Task SetData<T>(string context, string id, T data);

        public Task SetData<T>(string id, T data)
        {
            return SetData(null, id, data);
        }

        public abstract Task<T> GetData<T>(string context, string id);

        public Task<T> GetData<T>(string id)
        {
            return GetData<T>(null, id);
        }

        public abstract Task<IEnumerable<string>> GetDataNames(string context);

        public abstract Task<IEnumerable<string>> GetContexts();
    }
}
