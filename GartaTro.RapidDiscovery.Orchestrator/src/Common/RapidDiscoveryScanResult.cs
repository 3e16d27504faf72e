namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// Counts of scan outcomes. Unsigned, so neither count can go below zero.
    /// </summary>
    public class RapidDiscoveryScanResult
    {
        /// <summary>
        /// Provides the number of successful scans
        /// </summary>
        public uint SuccessResults { get; set; }

        /// <summary>
        /// Provides the number of failed scans
        /// </summary>
        public uint FailedResults { get; set; }

        /// <summary>
        /// Provides the number of hosts and of virtual machines a vCenter scan found
        /// </summary>
        public uint HostSuccessCount { get; set; }

        public uint VirtualMachineSuccessCount { get; set; }
    }
}
