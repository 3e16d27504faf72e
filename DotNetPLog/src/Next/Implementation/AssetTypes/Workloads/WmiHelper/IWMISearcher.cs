/*
 * Declares a WMI query surface: raw object queries, namespace listing, and typed queries that
 * either take a query string or derive the query from T. Each typed form comes in synchronous and
 * asynchronous versions, returning either all results or the first or default one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper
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
