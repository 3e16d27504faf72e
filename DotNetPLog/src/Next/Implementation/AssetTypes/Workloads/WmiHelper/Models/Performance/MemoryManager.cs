/*
 * Holds the SQL Server count of pending memory grants as a nullable unsigned number.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance
{
    public class MemoryManager : WMIInstance
    {
        [NameProperty("MemoryGrantsPending")]
        public ulong? MemoryGrantsPending { get; set; }
    }
}
