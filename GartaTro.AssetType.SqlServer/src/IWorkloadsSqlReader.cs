using System.Data.SqlClient;
using System.Threading.Tasks;

namespace GartaTro.AssetType.SqlServer
{
    /// <summary>
    /// Read interface to operate over each Sql query grep it.  Let's not use Linq please.
    /// </summary>
    /// <typeparam name="T">T is the type of result structure.</typeparam>
    public interface IWorkloadsSqlReader<T>
    {
        /// <summary>
        /// Read in the data from the sql query and return a structure with the processed values.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>T</returns>
        Task<T> ReadData(SqlConnection connection);
    }
}
