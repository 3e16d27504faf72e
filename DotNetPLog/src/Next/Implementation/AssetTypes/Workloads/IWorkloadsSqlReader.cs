/*
 * Defines a reader that turns an open SqlConnection into a typed result asynchronously.
 */
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public interface IWorkloadsSqlReader<T>
    {
        Task<T> ReadData(SqlConnection connection);
    }
}
