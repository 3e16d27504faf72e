using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// Interfaces and addresses are held in separate lists, and nothing here ties an address in
    /// IpAddresses to an interface entry.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SshNetworkInformation
    {
        /// <summary>
        /// List of NetworkInterfaces
        /// Example: 
        /// Interface eno3 - Speed 10000Mb/s
        /// Interface eno2 - Speed 10000Mb/s
        /// Interface eno4 - Speed 10000Mb/s
        /// Interface eno1 - Speed 10000Mb/s
        /// Interface ens1f0 - Speed 10000Mb/s                  Ports 4
        /// Interface ens1f2 - Speed 40000Mb/s
        /// </summary>
        public List<SshNetworkInterface>? NetworkInterfaces { get; set; }

        /// <summary>
        /// List<string>Ip Address List
        /// </summary>
        public List<string>? IpAddresses { get; set; }
    }
}
