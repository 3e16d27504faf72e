using Microsoft.Azure.Management.Compute.Fluent.Models;
using Newtonsoft.Json;

namespace GartaTro.Cloud.Azure.Collector.Model.VirtualMachines
{
    /// <summary>
    /// A machine's hardware profile (its size name) with what that size offers in its location:
    /// cores, memory, OS and resource disk sizes, data disk slots. A size Azure no longer lists
    /// leaves the figures null.
    /// </summary>
    public class VirtualMachineHardwareProfile : HardwareProfile
    {
        public VirtualMachineHardwareProfile(VirtualMachineSizeTypes vmSize, VirtualMachineSizeInner size) : base(vmSize)
        {
            NumberOfCores = size?.NumberOfCores;
            MemoryInMB = size?.MemoryInMB;
            OsDiskSizeInMB = size?.OsDiskSizeInMB;
            ResourceDiskSizeInMB = size?.ResourceDiskSizeInMB;
            MaxDataDiskCount = size?.MaxDataDiskCount;
        }

        [JsonProperty(PropertyName = "numberOfCores")]
        public int? NumberOfCores { get; }

        [JsonProperty(PropertyName = "memoryInMB")]
        public int? MemoryInMB { get; }

        [JsonProperty(PropertyName = "osDiskSizeInMB")]
        public int? OsDiskSizeInMB { get; }

        [JsonProperty(PropertyName = "resourceDiskSizeInMB")]
        public int? ResourceDiskSizeInMB { get; }

        [JsonProperty(PropertyName = "maxDataDiskCount")]
        public int? MaxDataDiskCount { get; }
    }
}
