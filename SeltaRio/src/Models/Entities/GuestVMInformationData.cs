/*
 * Carries one guest VM's identity, configuration and performance figures as plain settable
 * properties with no logic, so any consumer fills and reads them directly. Disk sizes are int,
 * while memory figures are long. CPU, IOPS, throughput, latency and memory statistics come in
 * average and maximum pairs.
 */
namespace SeltaRio.Models.Entities
{
    public class GuestVMInformationData
    {
        public string Name { get; set; }
        public string OperatingSystem { get; set; }
        public int DiskCapacityMB { get; set; }
        public int DiskUsedMB { get; set; }
        public long Memory { get; set; }
        public long MemoryUsed { get; set; }
        public long MemoryUsedConsumed { get; set; }
        public int GuestOSDiskCapacityMB { get; set; }
        public int GuestOSDiskUsedMB { get; set; }
        public int Cpus { get; set; }
        public bool IsRunning { get; set; }
        public string HostMor { get; set; }
        public string Uuid { get; set; }
        public string Hostname { get; set; }
        public string EvtetoToolsVersion { get; set; }
        /// <summary>
        /// These two properties use a naming style unlike the rest, so any code that binds or maps
        /// them by name has to match these exact spellings.
        /// </summary>
        public string guestVm_Name { get; set; }
        public string guestVm_Id { get; set; }
        /// <summary>
        /// AvgCpuUsage is a double while its partner MaxCpuUsage is an int, so only the average can
        /// hold a fractional value.
        /// </summary>
        public double AvgCpuUsage { get; set; }
        public int MaxCpuUsage { get; set; }
        public int AvgCpuMhz { get; set; }
        public int MaxCpuMhz { get; set; }
        public int AvgReadIops { get; set; }
        public int MaxReadIops { get; set; }
        public int AvgWriteIops { get; set; }
        public int MaxWriteIops { get; set; }
        public int AvgReadMBps { get; set; }
        public int MaxReadMBps { get; set; }
        public int AvgWriteMBps { get; set; }
        public int MaxWriteMBps { get; set; }
        public int AvgReadLatency { get; set; }
        public int MaxReadLatency { get; set; }
        public int AvgWriteLatency { get; set; }
        public int MaxWriteLatency { get; set; }
        public long AvgMemConsumed { get; set; }
        public long MaxMemConsumed { get; set; }
        public long AvgMemOverhead { get; set; }
        public long MaxMemOverhead { get; set; }
        public int AvgIops { get; set; }
        public int MaxIops { get; set; }
        public int AvgMBps { get; set; }
        public int MaxMBps { get; set; }
        /// <summary>
        /// Apart from AvgCpuUsage, this is the only double here, and nothing in this class limits
        /// its range.
        /// </summary>
        public double ReadRatio { get; set; }
    }
}
