namespace GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance
{
    /// <summary>
    /// Null means the counter was not returned, not zero pending grants.
    /// </summary>
    public class MemoryManager : WMIInstance
    {
        /// <summary>
        /// Total number of processes waiting for a workspace memory grant.
        /// </summary>
        [Attributes.NameProperty("MemoryGrantsPending")]
        public ulong? MemoryGrantsPending { get; set; }
    }
}
