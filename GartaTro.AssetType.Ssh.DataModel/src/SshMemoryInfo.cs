using GartaTro.Collector.Common.Helper;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// Memory totals in kilobytes, so 16 GiB shows as 16777216. Free memory is not checked against
    /// the total.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SshMemoryInfo
    {
        /// <summary>
        ///  Memory installed
        /// Format: ulong in Kilobytes
        /// </summary>
        public ulong TotalMemory { get; set; }

        /// <summary>
        /// ulong in Kilobytes
        /// </summary>
        public ulong FreeMemory { get; set; }
    }
}
