/*
 * Executes a typed reader and returns the result type that reader declares.
 */
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    public interface IWorkloadsSqlQueryExecutor
    {
        Task<T> QueryAsync<T>(IWorkloadsSqlReader<T> workloadsReader);
    }
}
