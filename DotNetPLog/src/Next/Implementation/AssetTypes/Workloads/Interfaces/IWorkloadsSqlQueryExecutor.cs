/*
 * Declares a generic executor that runs an IWorkloadsSqlReader and returns its typed result.
 */
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces
{
    public interface IWorkloadsSqlQueryExecutor
    {
        Task<T> QueryAsync<T>(IWorkloadsSqlReader<T> workloadsReader);
    }
}
