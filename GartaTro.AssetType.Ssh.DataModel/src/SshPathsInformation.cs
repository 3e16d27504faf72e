using GartaTro.Collector.Common.Helper;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// One row of df output. Sizes are 1024-byte blocks, so 1048576 blocks is 1 GiB. Capacity is
    /// kept as the text df printed.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SshPathsInformation
    {
        /// <summary>
        /// File system
        /// Format: String
        /// </summary>
        public string? FileSystem { get; set; }

        /// <summary>
        /// Type
        /// Format: String with the File Tree File Type
        /// SysFS, etc.   
        /// </summary>
        public string? Type { get; set; }

        /// <summary>
        /// Disk Size
        /// Format: ulong (blocks of 1024 bytes)
        /// </summary>
        public ulong Blocks1024 { get; set; }

        /// <summary>
        /// Used
        /// Format: ulong (blocks of 1024 bytes)
        /// </summary>
        public ulong Used { get; set; }

        /// <summary>
        /// Available
        /// Format: ulong (blocks of 1024 bytes)
        /// </summary>
        public ulong Available { get; set; }

        /// <summary>
        /// Capacity
        /// Format: String
        /// </summary>
        public string? Capacity { get; set; }

        /// <summary>
        /// Mounted on
        /// Format: String
        /// </summary>
        public string? MountedOn { get; set; }
    }
}
