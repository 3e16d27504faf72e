using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Interfaces
{
    /// <summary>
    /// This is a abstraction of methods to read sql data.
    /// </summary>
    public interface ISqlConfigCollection
    {
        /// <summary>
        /// Returns string values, while the instance-based config collector returns objects.
        /// </summary>
        Task<Dictionary<string, string>> ReadSqlConfigDataAsync(System.IProgress<double> progress, CancellationToken cancellationToken);
    }
}
