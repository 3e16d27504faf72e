using GartaTro.AssetType.Ssh.DataModel.DataModels.GPU;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// GPU cards of a host as nvidia-smi or rocm-smi report them; vendor, model, driver and BIOS are
    /// shared by the cards, the details are one entry per card. InternalGpuInformation holds the
    /// on-board VGA controller found by lspci.
    /// </summary>
    public class SshGPUInformation
    {
        public string? Vendor { get; set; }
        public string? ModelName { get; set; }
        public string? DriverVersion { get; set; }
        public string? BIOSVersion { get; set; }
        public List<GPUDetail>? GPUDetails { get; set; }
        public List<SshInternalGpuInformation>? InternalGpuInformation { get; set; }
    }

    /// <summary>
    /// One GPU card.
    /// </summary>
    public class GPUDetail
    {
        public string? Id { get; set; }
        public string? PCIBus { get; set; }
        public long MemoryTotalBytes { get; set; }
        public double PowerMaximumLimitWatts { get; set; }
        public string? SerialNumber { get; set; }
        public double VoltageMv { get; set; }
        public int Cores { get; set; }
    }
}
