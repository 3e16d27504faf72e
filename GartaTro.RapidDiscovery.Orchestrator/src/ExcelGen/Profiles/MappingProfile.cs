/*
 * Registers AutoMapper maps that turn discovered device records, per-device detail rows and
 * Kubernetes domain models into the row models of the Excel sheets. Most maps rename members,
 * convert raw sizes (bytes, KiB or other units) into larger units, and round them to two decimals
 * with the shared Round helper. Several maps turn zero, negative or empty readings into null, so
 * the cell stays blank instead of showing 0. Members without a ForMember line are filled by
 * AutoMapper's usual same-name convention, so renaming a property on either side silently changes
 * what that column gets.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.Kubernetes;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Profiles
{
    [ExcludeFromCodeCoverage]
    public class MappingProfile : Profile
    {
        /// <summary>
        /// Every map is registered here in the constructor, because AutoMapper reads a profile's
        /// maps when the profile is added to a mapper configuration. Adding a sheet means adding a
        /// CreateMap call here, or that type pair cannot be mapped.
        /// </summary>
        public MappingProfile()
        {
            // Builds one row of the device sheet. The host name is passed through Sanitize, so
            // characters that are not valid in an XML name show up escaped in the cell. UserName
            // keeps the text before the first colon of CredentialId, so "admin:42" gives "admin".
            // The value must contain a colon; with none, IndexOf returns -1 and Substring rejects
            // the negative length. OverallStatus uses the helper's status text as a format string
            // with Source inserted at its {0} placeholder.
            CreateMap<RapidDiscoveryDevice, SheetDevices>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => Sanitize(src.HostName)))
                .ForMember(dst => dst.UserName, map => map.MapFrom(src => src.CredentialId.Substring(0, src.CredentialId.IndexOf(':'))))
                .ForMember(dst => dst.IpAddress, map => map.MapFrom(src => src.IpAddress))
                .ForMember(dst => dst.SerialNumber, map => map.MapFrom(src => src.SerialNumber))
                .ForMember(dst => dst.Uuid, map => map.MapFrom(src => src.Uuid))
                .ForMember(dst => dst.OverallStatus, map => map.MapFrom(src => string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(src.Status.Status), src.Source)))
                .ForMember(dst => dst.StatusInformation, map => map.MapFrom(src => src.Status.StatusMessage))
                .ForMember(dst => dst.Timestamp, map => map.MapFrom(src => src.Status.StatusTimeStamp))
                .ForMember(dst => dst.Vendor, map => map.MapFrom(src => src.Vendor))
                .ForMember(dst => dst.Model, map => map.MapFrom(src => src.Model))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystemName))
                .ForMember(dst => dst.Domain, map => map.MapFrom(src => src.Domain))
                .ForMember(dst => dst.AdName, map => map.MapFrom(src => src.ActiveDirectoryName))
                .ForMember(dst => dst.Adpath, map => map.MapFrom(src => src.ActiveDirectoryPath))
                .ForMember(dst => dst.CpuSockets, map => map.MapFrom(src => src.CpuInformation.Sockets > 0 ? src.CpuInformation.Sockets : null))
                .ForMember(dst => dst.CpuCores, map => map.MapFrom(src => src.CpuInformation.CpuCores))
                .ForMember(dst => dst.CpugHz, map => map.MapFrom(src => src.CpuInformation.CpuMhz > 0 ? Round((double)src.CpuInformation.CpuMhz / 1000) : (double?)null))
                .ForMember(dst => dst.CpuDescription, map => map.MapFrom(src => src.CpuInformation == null ? null : src.CpuInformation.ModelName))
                .ForMember(dst => dst.GbProvisionedMemory, map => map.MapFrom(src => src.MemoryInformation.TotalMemory > 0 ? src.MemoryInformation.TotalMemory / Math.Pow(1024, 3) : null))
                ;


            // Linux sizes come in KiB, so dividing by 1024^2 gives GiB. For example, 10485760 KiB
            // becomes 10.00. UsedPercent arrives as text and is parsed with the current culture,
            // then divided by 100 to make a fraction, so "45" becomes 0.45.
            CreateMap<DetailDeviceLinuxFileSystems, SheetLinuxFileSystems>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => src.HostName))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystemName))
                .ForMember(dst => dst.Filesystem, map => map.MapFrom(src => src.FileSystem))
                .ForMember(dst => dst.Type, map => map.MapFrom(src => src.Type))
                .ForMember(dst => dst.SizeGB, map => map.MapFrom(src => Round(src.SizeKib / Math.Pow(1024, 2))))
                .ForMember(dst => dst.UsedGB, map => map.MapFrom(src => Round(src.UsedKib / Math.Pow(1024, 2))))
                .ForMember(dst => dst.FreeGB, map => map.MapFrom(src => Round(src.FreeKib / Math.Pow(1024, 2))))
                .ForMember(dst => dst.UsedPercent, map => map.MapFrom(src => double.Parse(src.UsedPercent) / 100))
                .ForMember(dst => dst.Mount, map => map.MapFrom(src => src.Mount))
                ;

            // A null or empty Speed string leaves the cell blank. Any other value is parsed and
            // rounded to one decimal, not the two decimals Round gives. For example, "999.96"
            // becomes 1000.0.
            CreateMap<DetailDeviceLinuxNetworkInterfaces, SheetLinuxNetworkInterfaces>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => src.HostName))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystemName))
                .ForMember(dst => dst.Interface, map => map.MapFrom(src => src.Interface))
                .ForMember(dst => dst.Speed, map => map.MapFrom(src => string.IsNullOrEmpty(src.Speed) ? (double?)null : Math.Round(double.Parse(src.Speed), 1)))
                .ForMember(dst => dst.IpAddress, map => map.MapFrom(src => src.IpAddress))
                ;

            // Logical disk sizes are in bytes and are divided by 1024^3 before rounding. For
            // example, 107374182400 bytes becomes 100.00.
            CreateMap<DetailDeviceWindowsLogicalDisks, SheetWindowsLogicalDisks>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => src.HostName))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystem))
                .ForMember(dst => dst.LogicalDiskName, map => map.MapFrom(src => src.LogicalDiskName))
                .ForMember(dst => dst.DeviceID, map => map.MapFrom(src => src.DeviceId))
                .ForMember(dst => dst.SizeGB, map => map.MapFrom(src => Round(src.SizeBytes / Math.Pow(1024, 3))))
                .ForMember(dst => dst.FreeGB, map => map.MapFrom(src => Round(src.FreeBytes / Math.Pow(1024, 3))))
                ;

            // No member is configured here, so every column of the installed-apps sheet is filled
            // by matching member names.
            CreateMap<DetailDeviceWindowsInstalledApp, SheetWindowsInstalledApps>()
                ;

            // Maps Hyper-V guests into VM-prefixed columns. VMem is divided by 1024, so 4096
            // becomes 4.00. Disk size and disk used are divided by 1024^3, so 53687091200 becomes
            // 50.00.
            CreateMap<DetailDeviceHyperVVMs, SheetHyperVVMs>()
                .ForMember(dst => dst.HyperVHost, map => map.MapFrom(src => src.Host))
                .ForMember(dst => dst.HyperVCluster, map => map.MapFrom(src => src.Cluster))
                .ForMember(dst => dst.VMName, map => map.MapFrom(src => src.Name))
                .ForMember(dst => dst.VMUUID, map => map.MapFrom(src => src.UUID))
                .ForMember(dst => dst.VMOperatingSystem, map => map.MapFrom(src => src.OperatingSystem))
                .ForMember(dst => dst.VMvCPUs, map => map.MapFrom(src => src.VCPUs))
                .ForMember(dst => dst.VMvMemGB, map => map.MapFrom(src => Round(src.VMem / 1024d)))
                .ForMember(dst => dst.VMDiskSizeGB, map => map.MapFrom(src => Round(src.DiskSize / Math.Pow(1024, 3))))
                .ForMember(dst => dst.VMDiskUsedGB, map => map.MapFrom(src => Round(src.DiskUsed / Math.Pow(1024, 3))))
                .ForMember(dst => dst.VMIsRunning, map => map.MapFrom(src => src.IsRunning))
                ;

            // Adapter speeds at or above long.MaxValue, and speeds of zero or less, become null,
            // so the cell stays blank. Any other speed is copied unchanged.
            CreateMap<DetailDeviceWindowsNetworkAdapters, SheetWindowsNetworkAdapters>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => src.HostName))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystemName))
                .ForMember(dst => dst.IpAddress, map => map.MapFrom(src => src.IpAddress))
                .ForMember(dst => dst.DeviceID, map => map.MapFrom(src => src.DeviceID))
                .ForMember(dst => dst.NICName, map => map.MapFrom(src => src.Name))
                .ForMember(dst => dst.NICSpeed, map => map.MapFrom(src => src.Speed >= long.MaxValue || src.Speed <= 0 ? (ulong?)null : src.Speed))
                ;

            CreateMap<DetailDeviceWindowsClusterPartitions, SheetWindowsClusterPartitions>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => src.HostName))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystemName))
                .ForMember(dst => dst.ClusterPartitionFilesystem, map => map.MapFrom(src => src.FileSystem))
                .ForMember(dst => dst.Path, map => map.MapFrom(src => src.Path))
                .ForMember(dst => dst.VolumeLabel, map => map.MapFrom(src => src.VolumeLabel))
                .ForMember(dst => dst.SerialNumber, map => map.MapFrom(src => $"{src.SerialNumber}\u3164"))
                .ForMember(dst => dst.SizeGB, map => map.MapFrom(src => Round(src.TotalSize / Math.Pow(1024, 1))))
                .ForMember(dst => dst.FreeGB, map => map.MapFrom(src => Round(src.FreeSpace / Math.Pow(1024, 1))))
                ;

            // Cluster rows only rename members. The cluster FQDN and name come from the
            // ClusterFullyQualifiedDomainName and ClusterName members of the source.
            CreateMap<DetailDeviceWindowsCluster, SheetWindowsCluster>()
                .ForMember(dst => dst.HostName, map => map.MapFrom(src => src.HostName))
                .ForMember(dst => dst.OperatingSystem, map => map.MapFrom(src => src.OperatingSystemName))
                .ForMember(dst => dst.FQDN, map => map.MapFrom(src => src.ClusterFullyQualifiedDomainName))
                .ForMember(dst => dst.Name, map => map.MapFrom(src => src.ClusterName))
                ;

            // Divides by a decimal million, not by 1024^2, and the column keeps the name
            // TotalMemoryBytes. For example, 8589934592 becomes 8589.93.
            CreateMap<DetailDeviceGpu, SheetGpu>()
                .ForMember(dst => dst.TotalMemoryBytes, map => map.MapFrom(src => Round(src.TotalMemoryBytes / 1000000d)));

            // Kubernetes sizes go through UnitConverter from bytes to binary units with the
            // argument 2. The result is cast to double for the numeric sheet cell. The
            // TotalMemoryKiB and AllocatableMemoryKiB destinations are named KiB, and the
            // conversion targets KiB to match.
            CreateMap<KubernetesNode, SheetKubernetesNode>()
                .ForMember(x => x.TotalEphemeralStorageMiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.TotalEphemeralStorageBytes, StorageSizeUnit.B, StorageSizeUnit.MiB, 2)))
                .ForMember(x => x.AlloctableEphemeralStorageMiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.AllocatableEphemeralStorageBytes, StorageSizeUnit.B, StorageSizeUnit.MiB, 2)))
                .ForMember(x => x.TotalImagesSizeGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.TotalImagesSizeBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                .ForMember(x => x.TotalMemoryKiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.TotalMemoryBytes, StorageSizeUnit.B, StorageSizeUnit.KiB, 2)))
                .ForMember(x => x.AllocatableMemoryKiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.AllocatableMemoryBytes, StorageSizeUnit.B, StorageSizeUnit.KiB, 2)))
                ;

            // Container requests and limits go from bytes to MiB with the same UnitConverter call
            // and the same argument 2 as the node map.
            CreateMap<KubernetesContainer, SheetKubernetesContainer>()
                .ForMember(x => x.MemoryRequestsMiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.MemoryRequestsBytes, StorageSizeUnit.B, StorageSizeUnit.MiB, 2)))
                .ForMember(x => x.MemoryLimitMib, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.MemoryLimitBytes, StorageSizeUnit.B, StorageSizeUnit.MiB, 2)))
                ;

            // Snapshot content restore sizes go from bytes to GiB. The snapshot map below uses the
            // same expression.
            CreateMap<KubernetesVolumeSnapshotContent, SheetKubernetesVolumeSnapshotsContent>()
                .ForMember(x => x.RestoreSizeGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.RestoreSizeBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            CreateMap<KubernetesVolumeSnapshot, SheetKubernetesVolumeSnapshots>()
                .ForMember(x => x.RestoreSizeGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.RestoreSizeBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // Claim capacity is converted from bytes to GiB. Every persistent volume map that
            // follows repeats this exact expression, one per volume source type, and each keeps
            // its own sheet model.
            CreateMap<KubernetesPersistentVolumeClaims, SheetKubernetesPersistentVolumeClaims>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A CSI-backed persistent volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesCsiPersistentVolume, SheetKubernetesCsiPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A vSphere volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesVSphereVolumePersistentVolume, SheetKubernetesVSphereVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // An AWS EBS volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesAwsEbsPersistentVolume, SheetKubernetesAwsEbsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A GCE disk volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesGceDiskPersistentVolume, SheetKubernetesGceDiskPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A CephFS volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesCephfsPersistentVolume, SheetKubernetesCephfsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A Cinder volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesCinderPersistentVolume, SheetKubernetesCinderPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // An Azure Disk volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesAzureDiskPersistentVolume, SheetKubernetesAzureDiskPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // The StorageOS source maps to a sheet model whose name adds "Volume". The conversion
            // is the same bytes-to-GiB call.
            CreateMap<KubernetesStorageOsPersistentVolume, SheetKubernetesStorageOsVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // ScaleIO capacity goes from bytes to GiB, and its sheet model name adds "Volume".
            CreateMap<KubernetesScaleIOPersistentVolume, SheetKubernetesScaleIOVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // RBD capacity goes from bytes to GiB, and its sheet model name adds "Volume".
            CreateMap<KubernetesRbdPersistentVolume, SheetKubernetesRbdVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // Quobyte capacity goes from bytes to GiB, and its sheet model name adds "Volume".
            CreateMap<KubernetesQuobytePersistentVolume, SheetKubernetesQuobyteVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // Portworx capacity goes from bytes to GiB, and its sheet model name adds "Volume".
            CreateMap<KubernetesPortworxPersistentVolume, SheetKubernetesPortworxVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A Photon PD volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesPhotonPdPersistentVolume, SheetKubernetesPhotonPdPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // An NFS volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesNfsPersistentVolume, SheetKubernetesNfsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A local persistent volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesLocalPersistentVolume, SheetKubernetesLocalPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // An Azure File volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesAzureFilePersistentVolume, SheetKubernetesAzureFilePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // An iSCSI disk volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesIscsiDiskPersistentVolume, SheetKubernetesIscsiDiskPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A GlusterFS volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesGlusterFsVolumePersistentVolume, SheetKubernetesGlusterFsVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A Flocker volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesFlockerPersistentVolume, SheetKubernetesFlockerPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A FlexVolume's capacity goes from bytes to GiB.
            CreateMap<KubernetesFlexVolumePersistentVolume, SheetKubernetesFlexVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A Fibre Channel volume's capacity goes from bytes to GiB.
            CreateMap<KubernetesFibreChannelPersistentVolume, SheetKubernetesFibreChannelPersistentVolume>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // A CSI driver row converts two members, capacity and maximum volume size, each from
            // bytes to GiB.
            CreateMap<KubernetesCsiDriver, SheetKubernetesCsiDrivers>()
                .ForMember(x => x.CapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                .ForMember(x => x.MaxVolumeSizeGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.MaxVolumeSizeBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;

            // Total, available and used capacity are converted one by one. Used is copied from its
            // own source member, not worked out as total minus available.
            CreateMap<KubernetesVolume, SheetKubernetesVolumes>()
                .ForMember(x => x.TotalCapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.TotalCapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                .ForMember(x => x.AvailableCapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.AvailableCapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                .ForMember(x => x.UsedCapacityGiB, y => y.MapFrom(src => (double)UnitConverter.ConvertStorageSizeUnit(src.UsedCapacityBytes, StorageSizeUnit.B, StorageSizeUnit.GiB, 2)))
                ;


            // Pods are mapped by member name only. The source type is named for pods together with
            // their containers.
            CreateMap<KubernetesPodAndContainers, SheetKubernetesPod>();
            // The remaining Kubernetes maps also match members by name and do no unit conversion.
            CreateMap<KubernetesReplicaSet, SheetKubernetesReplicaSet>();
            CreateMap<KubernetesStatefulSet, SheetKubernetesStatefulSet>();
            CreateMap<KubernetesStorageClass, SheetKubernetesStorageClass>();
            CreateMap<KubernetesNodeVolumeAttachment, SheetKubernetesNodeVolumeAttachment>();
        }

        /// <summary>
        /// XmlConvert.EncodeName escapes every character that may not appear in an XML name as an
        /// _xHHHH_ sequence. For example, "web 01" becomes "web_x0020_01", and a leading digit is
        /// also escaped, so "1abc" becomes "_x0031_abc".
        /// </summary>
        private string Sanitize(string toEncode)
        {
            return System.Xml.XmlConvert.EncodeName(toEncode);
        }

        /// <summary>
        /// Math.Round with two digits uses the default midpoint rule, which rounds halves to the
        /// even digit. So 2.394 gives 2.39, and 0.125 gives 0.12 rather than 0.13. It is static so
        /// the map expressions can call it the same way each time.
        /// </summary>
        public static double Round(double v)
        {
            return Math.Round(v, 2);
        }
    }
}
