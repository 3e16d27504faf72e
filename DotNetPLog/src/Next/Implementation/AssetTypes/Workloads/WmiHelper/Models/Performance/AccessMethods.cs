/*
 * Holds SQL Server access-method counters (forwarded records, full scans and page splits per
 * second) as nullable unsigned 64-bit values.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models.Performance
{
    public class AccessMethods : WMIInstance
    {
        [NameProperty("ForwardedRecordsPersec")]
        public ulong? ForwardedRecordsPersec { get; set; }
        [NameProperty("FullScansPersec")]
        public ulong? FullScansPersec { get; set; }
        [NameProperty("PageSplitsPersec")]
        public ulong? PageSplitsPersec { get; set; }
    }
}
