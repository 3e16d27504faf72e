namespace GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance
{
    /// <summary>
    /// From a PerfRawData class, Persec values are running totals, and a rate needs two samples:
    /// (1500 - 1200) / 10 s = 30 per second.
    /// </summary>
    public class AccessMethods : WMIInstance
    {
        /// <summary>
        /// Number of records fetched through the forwarded-record pointer per second.
        /// </summary>
        [Attributes.NameProperty("ForwardedRecordsPersec")]
        public ulong? ForwardedRecordsPersec { get; set; }

        /// <summary>
        /// Number of unrestricted full scans per second. These can be either base-table or full-index scans.
        /// </summary>
        [Attributes.NameProperty("FullScansPersec")]
        public ulong? FullScansPersec { get; set; }

        /// <summary>
        /// Number of 8-kilobyte (KB) page splits per second that occur as the result of overflowing index pages.
        /// </summary>
        [Attributes.NameProperty("PageSplitsPersec")]
        public ulong? PageSplitsPersec { get; set; }
    }
}
