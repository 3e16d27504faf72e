/*
 * Turns one virtualization datastore, plus an optional vSAN cluster it belongs to, into a storage
 * row for the report. When a cluster is given, its vSAN capacity figures take the place of the
 * datastore's own, and the first vSAN disk found fills the vendor and LUN columns. Without a
 * cluster, those columns stay unset.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Profiles.vCenter
{
    using System;
    using System.Linq;
    using Collector.Common.Enum;
    using Collector.Common.Helper;
    using ExcelGen.Model.vCenter;
    using vSphere.Client.DomainObjects;

    /// <summary>
    /// For mapping a Datastore object into ExcelGen GetDataSourceItem - HostDevice
    /// Data Contract
    /// </summary>
    public class DatastoreModel
    {
        /// <summary>
        /// Shown as the Type when the datastore allows access from multiple hosts; Local is shown
        /// when it does not.
        /// </summary>
        private const string Cluster = "Cluster";
        private const string Local = "Local";

        // The datastore.
        private readonly Datastore _datastore;

        // The cluster info, we are going to use it if the data store has the Vsan enabled.
        private readonly ClusterComputeResource _matchingVSanCluster;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreModel" /> class.
        /// </summary>
        /// <param name="datastore">The datastore.</param>
        /// <param name="matchingVSanCluster">The matching v san cluster.</param>
        public DatastoreModel(Datastore datastore, ClusterComputeResource matchingVSanCluster)
        {
            // The cluster may be null. The row is then built from the datastore's own figures
            // alone.
            _datastore = datastore;
            _matchingVSanCluster = matchingVSanCluster;
        }

        /// <summary>
        /// Gets a HostDeviceRow object based on information about a datastore from vCenter
        /// </summary>
        /// <returns>A single HostDeviceRow object</returns>
        public HostDeviceRow GetDataSourceItem()
        {
            // The overall capacity and free capacity numbers are going to
            // depend on whether or not the data store "hosts" a vSAN.
            // The normal datastore will have one set of values while the
            // vSAN will have a different set of values.  So we normalize
            // the numbers here.
            var totalCapacityBytes = _matchingVSanCluster?.VSanTotalCapacityBytes ?? _datastore.CapacityBytes;
            // Total and free each fall back to the datastore on their own, so a cluster with one
            // null figure mixes vSAN and datastore numbers.
            var freeCapacityBytes = _matchingVSanCluster?.VSanFreeCapacityBytes ?? _datastore.FreeCapacityBytes;
            // Used is derived, not read. Total 107374182400 bytes and free 42949672960 bytes give
            // 64424509440 used, which shows as 100, 40 and 60 GiB. Each cell is rounded
            // separately, so used may differ by one from capacity minus free.
            var usedCapacityBytes = totalCapacityBytes - freeCapacityBytes;

            // Setup the basic stuff first
            var hostDevice = new HostDeviceRow
            {
                Name = _datastore.Name,
                Type = _datastore.MultipleHostAccess == null
                    ? null
                    : _datastore.MultipleHostAccess.Value ? Cluster : Local,
                CapacityGib = (int)Math.Round(
                    UnitConverter.ConvertStorageSizeUnit(
                        totalCapacityBytes,
                        StorageSizeUnit.Bytes,
                        StorageSizeUnit.Gibibyte)),
                FreeCapacityGib = (int)Math.Round(
                    UnitConverter.ConvertStorageSizeUnit(
                        freeCapacityBytes,
                        StorageSizeUnit.Bytes,
                        StorageSizeUnit.Gibibyte)),
                UsedCapacityGib = (int)Math.Round(
                    UnitConverter.ConvertStorageSizeUnit(
                        usedCapacityBytes,
                        StorageSizeUnit.Bytes,
                        StorageSizeUnit.Gibibyte)),

                VirtualMachinesCount = _datastore.VirtualMachineManagedIds?.Count() ?? 0
            };

            // Now we worry about the VSAN stuff.
            var scsiLun = _matchingVSanCluster
                          ?.HostSystemIdToVSanManagedDisksMap?.Values
                          ?.Where(scsiLunList => scsiLunList != null)
                          .SelectMany(scsiLunList => scsiLunList)
                          .Where(lun => lun != null)
                          .ToList()
                          ?.FirstOrDefault();

            // The disk is the first non-null LUN across all hosts' lists, in dictionary
            // enumeration order, so only one disk describes the whole vSAN.
            if (scsiLun != null)
            {
                hostDevice.Vendor = scsiLun.Vendor;
                hostDevice.Model = scsiLun.Model;
                hostDevice.LunType = scsiLun.LunType;
                hostDevice.ScsiLevel = scsiLun.ScsiLevel;
                hostDevice.VStorageSupport = scsiLun.VStorageSupport;
            }

            // If we don't have a VSAN data store then all of the other stuff is blank.
            return hostDevice;
        }
    }
}
