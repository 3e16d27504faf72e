namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// CPU figures for one host, filled from lscpu output. Counts stay 0 and strings stay null when
    /// a field was not reported.
    /// </summary>
    public class SshCpuInfo
    {
        /// <summary>
        /// string Vendor
        /// </summary>
        public string Vendor { get; set; }

        /// <summary>
        /// string ModelName
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// double CPU speed in MHz
        /// Example: 2.594
        /// </summary>
        public double CpuMhz { get; set; }

        /// <summary>
        /// int Total CPU cores
        /// Example: 64
        /// </summary>
        public int CpuCores { get; set; }

        /// <summary>
        /// int  Cores per socket
        /// Example: 32
        /// </summary>
        public int CoresPerSocket { get; set; }

        /// <summary>
        /// int Sockets
        /// Example: 2
        /// </summary>
        public int Sockets { get; set; }
        /// <summary>
        /// int Threads per core
        /// </summary>
        public int ThreadsPerCore { get; set; }
        /// <summary>
        /// string Hypervisor vendor
        /// </summary>
        public string HypervisorVendor { get; set; }
        /// <summary>
        /// string Virtualization Type
        /// Example: full
        /// </summary>
        public string VirtualizationType { get; set; }
    }
}
