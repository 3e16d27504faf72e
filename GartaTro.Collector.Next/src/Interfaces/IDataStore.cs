/*
 * Async store of typed data, addressed either by id alone or by a context and an id. GetContexts
 * and GetDataNames list the contexts and the names within a context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IDataStore : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        Task<T> GetData<T>(string id);
        Task<T> GetData<T>(string context, string id);
        Task<IEnumerable<string>> GetDataNames(string context);
        Task<IEnumerable<string>> GetContexts();
        Task SetData<T>(string context, string id, T data);
        Task SetData<T>(string id, T data);
    }
}
