/*
 * Wraps WMI queries in synchronous and asynchronous forms: untyped results, typed results from a
 * query string or from T alone, first-or-default lookups, and namespace listing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.WmiHelper
{
    public interface IWMISearcher
    {
        IEnumerable<object> Query(string query);
        IEnumerable<string> GetNamespaces();
        Task<IEnumerable<object>> QueryAsync(string query);
        IEnumerable<T> Query<T>();
        Task<IEnumerable<T>> QueryAsync<T>();

        Task<T> QueryFirstOrDefaultAsync<T>();
        T QueryFirstOrDefault<T>();

        Task<T> QueryFirstOrDefaultAsync<T>(string query);
        T QueryFirstOrDefault<T>(string query);

        IEnumerable<T> Query<T>(string query);
        Task<IEnumerable<T>> QueryAsync<T>(string query);
    }
}
