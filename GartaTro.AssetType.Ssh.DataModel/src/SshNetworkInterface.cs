using GartaTro.Collector.Common.Helper;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// Each interface is a runtime object tagged with its type name plus the caller's context
    /// string.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SshNetworkInterface : RuntimeObjectBase
    {
        /// <summary>
        /// The context is passed through to the base class together with this type's name.
        /// </summary>
        public SshNetworkInterface(string context) : base(nameof(SshNetworkInterface), context)
        {
        }

        /// <summary>
        /// Network Interface Name
        /// Example: eno3
        /// </summary>
        public string? Interface { get; set; }

        /// <summary>
        /// Link speed
        /// Example: 10000
        /// </summary>
        public string? Speed { get; set; }

        /// <summary>
        /// string Ip Address
        /// </summary>
        public string? IpAddress { get; set; }
    }
}
