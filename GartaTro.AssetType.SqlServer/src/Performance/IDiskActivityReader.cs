/*
 * Synchronously reads the disk activity entries that the legacy performance model holds.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.SqlServer.Performance
{
    public interface IDiskActivityReader
    {
        IList<DiskActivityInfo> ReadDiskActivityInfo();
    }
}
