using GartaTro.AssetType.Ssh.DataModel.DataModels;
using GartaTro.AssetType.Ssh.DataModel.DataModels.Disk;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;


namespace GartaTro.AssetType.Ssh.DataModel
{
    /// <summary>
    /// Everything gathered from one host in a single pass. Every member is nullable or a value
    /// type, so a host where a command failed still yields a partial record.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SshInformation
    {
        /// <summary>
        /// "Host"
        /// </summary>
        public string? Host { get; set; }

        /// <summary>
        /// ushort Port
        /// Example: "22"
        /// </summary>
        public ushort Port { get; set; }

        /// <summary>
        /// string User
        /// </summary>
        public string? User { get; set; }

        /// <summary>
        /// Operating System Host name
        /// </summary>
        public string? HostName { get; set; }

        /// <summary>
        /// string  Domain = Domain Name
        /// </summary>
        public string? DomainName { get; set; }

        /// <summary>
        /// string OperatingSystem
        /// Example: "Linux"
        /// </summary>
        public string? OperatingSystem { get; set; }

        /// <summary>
        /// string KernelVersion
        /// Example: "5.11.23"
        /// </summary>
        public string? KernelVersion { get; set; }

        /// <summary>
        /// string KernelPlatform
        /// </summary>
        public string? KernelPlatform { get; set; }

        /// <summary>
        /// string KernelInfo
        /// Example: "Linux 5.11.23 #24 SMP Thu May 25 00:26:04 UTC 2023 x86_64 x86_64 x86_64 GNU/Linux"
        /// </summary>
        public string? KernelInfo { get; set; }

        /// <summary>
        /// string DistroName
        /// </summary>
        public string? DistroName { get; set; }

        /// <summary>
        /// dmidecode:System information:Manufacturer
        /// </summary>
        public string? Manufacturer { get; set; }

        /// <summary>
        /// dmidecode:Base Board Information   
        /// </summary>
        public string? ProductName { get; set; }

        /// <summary>
        /// dmidecode:System Information
        /// </summary>
        public string? SerialNumber { get; set; }

        /// <summary>
        /// dmidecode:System Information
        /// </summary>
        public string? Uuid { get; set; }
        /// <summary>
        /// dmidecode:System Information
        /// </summary>
        public string? Family { get; set; }

        /// <summary>
        /// dmidecode:System Information
        /// </summary>
        public string? SkuNumber { get; set; }

        /// <summary>
        /// string Shell
        /// </summary>
        public string? Shell { get; set; }

        /// <summary>
        /// From "Get Information Process" tool
        /// </summary>
        public int NumCpuThreads { get; set; }

        /// <summary>
        /// From "Get Information Process" tool
        /// </summary>
        public long OracleProcessesCount { get; set; }

        /// <summary>
        /// Virtual Machine or Physical Machine
        /// </summary>
        public bool IsVirtual { get; set; }

        /// <summary>
        /// CPU information retrieved from "Lscpu" tool
        /// </summary>
        public SshCpuInfo? CpuInfo { get; set; }
        
        /// <summary>
        /// Systems memory
        /// </summary>
        public SshMemoryInfo? MemoryInfo { get; set; }

        /// <summary>
        /// From "df -k" tool
        /// </summary>
        public IEnumerable<SshPathsInformation>? PathsAll { get; set; }

        /// <summary>
        /// From "df -k" tool
        /// </summary>
        public IEnumerable<SshPathsInformation>? Paths { get; set; }

        /// <summary>
        /// From "df -kT /sys" tool
        /// </summary>
        public SshPathsInformation? SysfsPath { get; set; }

        /// <summary>
        /// From "ip" tool
        /// </summary>
        public SshNetworkInformation? NetworkInformation { get; set; }

        /// <summary>
        /// GPU Information
        /// </summary>
        public SshGPUInformation? GPUInformation { get; set; }

        /// <summary>
        /// Application software installed in the Linux Profile machine
        /// </summary>
        public IEnumerable<SshInstalledApp>? InstalledApps { get; set; }

        /// <summary>
        /// Information on Kubernetes Information to be captured
        /// </summary>
        public SshKubernetesInformation? KubernetesInformation { get; set; }

        /// <summary>
        /// Software running at the moment in the system    
        /// </summary>
        public IEnumerable<SshRunningProcess>? RunningProcesses { get; set; }

        /// <summary>
        /// Virtualization Information about the Host and the Network
        /// </summary>
        public SshVmInformation? VmInfo { get; set; }

        /// <summary>
        /// Storage Information
        /// </summary>
        public SshStorageInformation? StorageInformation { get; set; }
    }
}
