/*
 * Declares a synchronous read of disk activity records, returned as a list.
 */
using System.Collections.Generic;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance
{
    public interface IDiskActivityReader
    {
        IList<DiskActivityInfo> ReadDiskActivityInfo();
    }
}
