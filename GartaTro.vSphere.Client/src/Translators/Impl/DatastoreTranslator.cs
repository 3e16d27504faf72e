/*
 * Builds one Datastore record from the summary, info, VM list and host mounts read for a storage
 * volume. Common fields are copied first. How backing disk names are listed then depends on the
 * runtime type of the info object: VMFS volumes report their extents' disk names, NAS volumes a
 * single "host:path" entry, and vVol volumes the device ids of block protocol endpoints, with
 * accessibility then tied to whether any were found. Every other type gets an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;
using Microsoft.Extensions.Logging;

namespace GartaTro.vSphere.Client.Translators.Impl
{
    public class DatastoreTranslator : IDatastoreTranslator
    {
        private readonly ILogger<DatastoreTranslator> _logger;

        public DatastoreTranslator(ILogger<DatastoreTranslator> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// All four arguments are read without null checks. The datastore id comes from the
        /// summary's reference, while the name and free space come from the info object.
        /// </summary>
        public Datastore Translate(
            DatastoreSummary datastoreSummary,
            DatastoreInfo datastoreInfo,
            ManagedObjectReference[] datastoreVirtualMachineList,
            DatastoreHostMount[] datastoreHostMounts
        )
        {
            // MultipleHostAccess stays null when the service did not mark the value as specified,
            // so "unknown" is kept apart from false.
            var datastore = new Datastore
            {
                ManagedObjectId = datastoreSummary.datastore.Value,
                Name = datastoreInfo.name,
                Type = datastoreSummary.type,
                MultipleHostAccess = datastoreSummary.multipleHostAccessSpecified ? datastoreSummary.multipleHostAccess : null,
                IsAccessible = datastoreSummary.accessible,
                FreeCapacityBytes = datastoreInfo.freeSpace,
                CapacityBytes = datastoreSummary.capacity,
                VirtualMachineManagedIds = datastoreVirtualMachineList.Select(managedObjectReference => managedObjectReference.Value),
                DatastoreHostManagedIds = datastoreHostMounts.Select(hostMount => hostMount.key.Value),
                Url = datastoreSummary.url,
            };

            // The switch runs after the initializer so the vVol case can read the name already set
            // and can overwrite the IsAccessible value copied from the summary.
            switch (datastoreInfo)
            {
                case VmfsDatastoreInfo vmfsDatastoreInfo:
                    datastore.DiskNames = GetDiskNamesForVmfsDatastores(vmfsDatastoreInfo);
                    break;

                case NasDatastoreInfo nasDatastoreInfo:
                    datastore.DiskNames = GetDiskNamesForNasDatastores(nasDatastoreInfo);
                    break;

                case VvolDatastoreInfo vvolDatastoreInfo:
                    datastore.DiskNames = GetDiskNamesForVvolDatastores(vvolDatastoreInfo, datastore.Name);
                    // VASA offline → DiskNames is empty → mark Datastore inaccessible so
                    // consumers can detect the degradation. The Datastore object is
                    // still emitted so the inventory walker can decide how to handle.
                    datastore.IsAccessible = datastore.DiskNames.Count() > 0;
                    break;

                // Do not retrieve disk names for VSAN and other datastore types
                default:
                    datastore.DiskNames = new List<string>();
                    break;
            }

            return datastore;
        }

        /// <summary>
        /// Returns null rather than an empty list when the volume has no vmfs section. Otherwise it
        /// returns one name per extent, in extent order, with duplicates kept.
        /// </summary>
        private List<string> GetDiskNamesForVmfsDatastores(VmfsDatastoreInfo vmfsDatastoreInfo)
        {
            var hostVmfsVolume = vmfsDatastoreInfo.vmfs;
            if (hostVmfsVolume == null) { return null; }

            return hostVmfsVolume
                .extent
                .Select(diskPartition => diskPartition.diskName)
                .ToList()
            ;
        }

        private List<string> GetDiskNamesForNasDatastores(NasDatastoreInfo nasDatastoreInfo)
        {
            // For a NAS volume with remote host "nfs01" and path "/vol/ds1", the single entry is
            // "nfs01:/vol/ds1". Without a nas section the list is empty.
            if (nasDatastoreInfo.nas != null)
            {
                var hostNasVolume = nasDatastoreInfo.nas;
                var remoteHost = hostNasVolume.remoteHost;
                var remotePath = hostNasVolume.remotePath;
                return new List<string> { remoteHost + ":" + remotePath };
            }
            return new List<string>();
        }

        /// <summary>
        /// Walks every host's protocol endpoints and collects their device ids, so an endpoint
        /// reported by two hosts with the same id appears twice in the result.
        /// </summary>
        private List<string> GetDiskNamesForVvolDatastores(VvolDatastoreInfo vvolDatastoreInfo, string datastoreName)
        {
            var diskNames = new List<string>();

            // VVol datastores reference VASA-managed Virtual Volumes via ProtocolEndpoints.
            // The device ids of the block protocol endpoints are reported as disk names.

            if (vvolDatastoreInfo.vvolDS == null)
            {
                _logger.LogWarning(
                    "vVol datastore '{DatastoreName}' has null vvolDS — VASA provider offline; marking inaccessible",
                    datastoreName);
                return diskNames;
            }

            // No per-host endpoint data means no disk names, which the caller turns into
            // IsAccessible false, but without the warning logged above.
            if (vvolDatastoreInfo.vvolDS.hostPE == null) { return diskNames; }

            foreach (var pevPerHost in vvolDatastoreInfo.vvolDS.hostPE)
            {
                // Null host entries and hosts without endpoints are skipped rather than ending the
                // walk.
                if (pevPerHost?.protocolEndpoint == null) { continue; }
                foreach (var pe in pevPerHost.protocolEndpoint)
                {
                    _logger.LogDebug(
                        "VVol PE: deviceId={DeviceId}, type={Type}, uuid={Uuid}",
                        pe?.deviceId, pe?.type, pe?.uuid);
                    // peType filtering: only block-PE entries reference LUNs; file PEs are NFS.
                    if (!string.Equals(pe?.peType, "block", System.StringComparison.OrdinalIgnoreCase)) { continue; }
                    // Block endpoints with a null or empty device id are dropped so the list holds
                    // only non-empty names.
                    if (string.IsNullOrEmpty(pe?.deviceId)) { continue; }
                    diskNames.Add(pe.deviceId);
                }
            }

            return diskNames;
        }
    }
}
