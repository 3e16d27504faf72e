namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// CPU details gathered from a device. Nullable members stay null when the source did not
    /// report them.
    /// </summary>
    public class RapidDiscoveryCpuInformation
    {
        /// <summary>
        /// Provides the vendor for the cpu of the device
        /// </summary>
        public string Vendor { get; set; }

        /// <summary>
        /// Provides the model name of the cpu
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Provides the speed of the cpu
        /// </summary>
        public double? CpuMhz { get; set; }

        /// <summary>
        /// Provides the number of cores per socket
        /// </summary>
        public int CoresPerSocket { get; set; }

        /// <summary>
        /// Provides the number of cpu sockets on the device
        /// </summary>
        public int? Sockets { get; set; }

        /// <summary>
        /// Provides the number of threads per core
        /// </summary>
        public int ThreadsPerCore { get; set; }

        /// <summary>
        /// Provides the vendor of the hypervisor if applicable
        /// </summary>
        public string HypervisorVendor { get; set; }

        /// <summary>
        /// Provides the virtualization type of the device if applicable
        /// </summary>
        public string VirtualizationType { get; set; }

        /// <summary>
        /// Provides the number of cpu cores on the device
        /// </summary>
        public int? CpuCores { get; set; }
    }
}
