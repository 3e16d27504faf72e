/*
 * Registers AutoMapper type maps that turn Kubernetes domain models (nodes, volumes, containers,
 * many persistent volume kinds, claims, pods, replica sets, stateful sets, storage classes,
 * attachments, clusters, CSI drivers and snapshots) into the Sheet row types of the inventory
 * report. Most pairs rely on AutoMapper's convention of copying members with matching names, and
 * only members whose unit changes get an explicit rule. Each such rule reads a byte count from the
 * source and passes it to UnitConverter.ConvertStorageSizeUnit with Bytes as the source unit, a
 * target of KiB, MiB or GiB, and the argument 2. The maps take effect only once AutoMapper loads
 * this profile into a configuration.
 */
using AutoMapper;
using GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Kubernetes.Profiles
{
    /// <summary>
    /// The attribute only removes the class from code coverage measurement and has no effect on
    /// mapping at runtime.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MappingProfile : Profile
    {
        /// <summary>
        /// AutoMapper records the maps as this constructor runs, when the profile is added to a
        /// configuration.
        /// </summary>
        public MappingProfile()
        {
            // The unit-suffixed node columns have no same-named source member, because the source
            // names end in Bytes, so each needs its own ForMember. All other node fields are
            // copied by name.
            CreateMap<KubernetesNode, SheetNodes>()
                .ForMember(x => x.TotalEphemeralStorageGiB, map =>
                {
                    // Storage figures go to GiB. With a GiB being 2^30 bytes, a node reporting
                    // 53687091200 bytes of ephemeral storage corresponds to 50 GiB in the sheet.
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.TotalEphemeralStorageBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                })
                .ForMember(x => x.AllocatableEphemeralStorageGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.AllocatableEphemeralStorageBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                })
                .ForMember(x => x.TotalImagesSizeGiB, map =>
                {
                    // Image size uses the same Bytes-to-GiB conversion as the two ephemeral
                    // storage fields above, so all three node storage columns share one unit.
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.TotalImagesSizeBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                })
                .ForMember(x => x.TotalMemoryKiB, map =>
                {
                    // Node memory is converted to KiB rather than GiB. For example, 8589934592
                    // bytes corresponds to 8388608 KiB, so these columns hold much larger numbers
                    // than the storage ones.
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.TotalMemoryBytes, StorageSizeUnit.Bytes, StorageSizeUnit.KiB, 2));
                })
                .ForMember(x => x.AllocatableMemoryKiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.AllocatableMemoryBytes, StorageSizeUnit.Bytes, StorageSizeUnit.KiB, 2));
                });

            // Volumes, like the other maps with no ForMember, are copied purely by matching member
            // names. Renaming a member on either side leaves the destination at its default unless
            // configuration validation is run.
            CreateMap<KubernetesVolume, SheetVolumes>();

            // Container limits and requests go to MiB, a third target unit besides node KiB and
            // storage GiB. The destination names MemoryLimitMib and MemoryRequestsMiB differ in
            // case, and each ForMember targets its name exactly as written.
            CreateMap<KubernetesContainer, SheetContainers>().ForMember(x => x.MemoryLimitMib, map =>
            {
                // With a MiB being 2^20 bytes, a limit of 536870912 bytes corresponds to 512 MiB.
                map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.MemoryLimitBytes, StorageSizeUnit.Bytes, StorageSizeUnit.MiB, 2));
            }).ForMember(x => x.MemoryRequestsMiB, map =>
            {
                map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.MemoryRequestsBytes, StorageSizeUnit.Bytes, StorageSizeUnit.MiB, 2));
            });

            // From here on, every persistent volume kind gets the same single rule, which converts
            // CapacityBytes into a CapacityGiB column. Each source type is paired explicitly with
            // its Sheet type, so the differing spellings of the destination type names do not
            // matter.
            CreateMap<KubernetesCsiPersistentVolume, SheetCsiPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            // Adding a new persistent volume kind needs a new CreateMap pair with the same
            // CapacityGiB rule. Without the rule, the GiB column is not filled by name matching,
            // since its name does not match CapacityBytes.
            CreateMap<KubernetesAwsEbsPersistentVolume, SheetAwsEbsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesAzureDiskPersistentVolume, SheetAzureDiskPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesAzureFilePersistentVolume, SheetAzureFilePersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesGceDiskPersistentVolume, SheetGceDiskPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesCephfsPersistentVolume, SheetCephfsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesCinderPersistentVolume, SheetCinderPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesFibreChannelPersistentVolume, SheetFibreChannelPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesFlexVolumePersistentVolume, SheetFlexVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesFlockerPersistentVolume, SheetFlockerPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesGlusterFsVolumePersistentVolume, SheetGlusterfsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesIscsiDiskPersistentVolume, SheetIscsiDiskPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesNfsPersistentVolume, SheetNfsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesPhotonPdPersistentVolume, SheetPhotonPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesPortworxPersistentVolume, SheetPortworxVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesQuobytePersistentVolume, SheetQuobyteVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesRbdPersistentVolume, SheetRbdVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesScaleIOPersistentVolume, SheetScaleIoPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesStorageOsPersistentVolume, SheetStorageOsPersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesVSphereVolumePersistentVolume, SheetVsphereVolumePersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            CreateMap<KubernetesLocalPersistentVolume, SheetLocalK8PersistentVolume>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            // Claims reuse the persistent volume capacity rule, so claim and volume capacities
            // appear in the same unit.
            CreateMap<KubernetesPersistentVolumeClaims, SheetPersistentVolumeClaims>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            // Pods, replica sets, stateful sets, storage classes and node volume attachments map
            // by member name only, with no unit conversion.
            CreateMap<KubernetesPodAndContainers, SheetPods>();

            CreateMap<KubernetesReplicaSet, SheetReplicaSets>();

            CreateMap<KubernetesStatefulSet, SheetStatefulSet>();

            CreateMap<KubernetesStorageClass, SheetStorageClasses>();

            CreateMap<KubernetesNodeVolumeAttachment, SheetNodeVolumeAttachments>();

            // The whole inventory maps to a cluster sheet row by name matching alone. Only members
            // whose names and types line up with SheetClusters are carried over.
            CreateMap<KubernetesInventory, SheetClusters>();

            // CSI drivers carry two converted sizes, both in GiB, and each is read from its own
            // Bytes member.
            CreateMap<KubernetesCsiDriver, SheetCSIDrivers>()
                .ForMember(x => x.CapacityGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.CapacityBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                })
                .ForMember(x => x.MaxVolumeSizeGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.MaxVolumeSizeBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            // Snapshots and snapshot contents share the RestoreSizeBytes-to-RestoreSizeGiB rule,
            // so both report restore size in the same unit.
            CreateMap<KubernetesVolumeSnapshot, SheetVolumeSnapshots>()
                .ForMember(x => x.RestoreSizeGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.RestoreSizeBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });

            // As with snapshots, only the restore size needs an explicit rule here, and every
            // other field is copied by name.
            CreateMap<KubernetesVolumeSnapshotContent, SheetVolumeSnapshotContents>()
                .ForMember(x => x.RestoreSizeGiB, map =>
                {
                    map.MapFrom(src => UnitConverter.ConvertStorageSizeUnit(src.RestoreSizeBytes, StorageSizeUnit.Bytes, StorageSizeUnit.GiB, 2));
                });
        }
    }
}
