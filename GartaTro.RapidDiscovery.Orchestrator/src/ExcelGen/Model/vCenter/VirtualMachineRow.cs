/*
 * Describes the virtual machine worksheet, where each instance becomes one row and each property,
 * through its Column attribute, one titled column. Counts, memory, disk sizes and occupancy are
 * declared as integer columns. States, names, identifiers, addresses and times are string columns,
 * and so are the running and template flags. Memory appears twice for provisioned, active and
 * consumed: once in MiB and once in bytes, as separate properties with neither derived from the
 * other. Datacenter, cluster and datastore each occupy a single string column.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model.vCenter
{
    [Sheet("EvteTo VMs", false, true)]
    public sealed class VirtualMachineRow
    {
        [Column("MOB ID", DataType.String)]
        public string MobId { get; set; }
        [Column("VM Name", DataType.String)]
        public string Name { get; set; }
        [Column("Guest Hostname", DataType.String)]
        public string Hostname { get; set; }
        [Column("IsRunning", DataType.String)]
        public string IsRunning { get; set; }
        [Column("Power State", DataType.String)]
        public string PowerState { get; set; }
        [Column("VM OS", DataType.String)]
        public string OperatingSystem { get; set; }
        /// <summary>
        /// Disk and NIC counts are nullable, unlike the CPU and memory counts, so a row can leave
        /// them unset.
        /// </summary>
        [Column("Disks", DataType.Integer)]
        public long? DiskCount { get; set; }
        [Column("NICs", DataType.Integer)]
        public long? NetworkInterfaceCount { get; set; }
        [Column("Virtual CPU", DataType.Integer)]
        public long CpuCount { get; set; }
        [Column("Provisioned Memory (MiB)", DataType.Integer)]
        public long ProvisionedMemoryMib { get; set; }
        [Column("Used Memory (active) (MiB)", DataType.Integer)]
        public long UsedMemoryMib { get; set; }
        [Column("Consumed Memory (MiB)", DataType.Integer)]
        public long ConsumedMemoryMib { get; set; }
        [Column("Provisioned Memory (Bytes)", DataType.Integer)]
        public long ProvisionedMemoryBytes { get; set; }
        [Column("Used Memory (active) (Bytes)", DataType.Integer)]
        public long UsedMemoryBytes { get; set; }
        [Column("Consumed Memory (Bytes)", DataType.Integer)]
        public long ConsumedMemoryBytes { get; set; }
        [Column("Guest VM Disk Capacity (MiB)", DataType.Integer)]
        public long GuestDisksCapacityMib { get; set; }
        [Column("Guest VM Disk Used (MiB)", DataType.Integer)]
        public long GuestDisksUsedMib { get; set; }
        /// <summary>
        /// Occupancy is its own decimal property; nothing in this class computes it from the guest
        /// capacity and used values above it.
        /// </summary>
        [Column("Guest VM % Occupancy", DataType.Integer)]
        public decimal OccupancyPercentage { get; set; }
        [Column("Virtual Disk Size (MiB)", DataType.Integer)]
        public long VirtualDiskSizeMib { get; set; }
        [Column("Virtual Disk Used (MiB)", DataType.Integer)]
        public long VirtualDiskUsedMib { get; set; }
        [Column("EvteTo Tools Version", DataType.String)]
        public string EvteToToolsVersion { get; set; }
        [Column("Connection State", DataType.String)]
        public string ConnectionState { get; set; }
        [Column("Template", DataType.String)]
        public string IsTemplate { get; set; }
        /// <summary>
        /// Unshared space is nullable, like the disk and NIC counts.
        /// </summary>
        [Column("Unshared (MiB)", DataType.Integer)]
        public long? UnsharedMib { get; set; }
        [Column("Datacenter", DataType.String)]
        public string DatacenterNames { get; set; }
        /// <summary>
        /// The column titled vCenter is backed by a property that holds the vCenter version.
        /// </summary>
        [Column("vCenter", DataType.String)]
        public string VCenterVersion { get; set; }
        [Column("Cluster", DataType.String)]
        public string ClusterNames { get; set; }
        [Column("UUID", DataType.String)]
        public string Uuid { get; set; }
        [Column("InstanceUUID", DataType.String)]
        public string InstanceUuid { get; set; }
        [Column("Datastore", DataType.String)]
        public string DatastoreNames { get; set; }
        [Column("Host", DataType.String)]
        public string HostSystemName { get; set; }
        /// <summary>
        /// Guest addresses fill four fixed columns, and the class has no place for a fifth.
        /// </summary>
        [Column("Guest IP1", DataType.String)]
        public string IpAddress1 { get; set; }
        [Column("Guest IP2", DataType.String)]
        public string IpAddress2 { get; set; }
        [Column("Guest IP3", DataType.String)]
        public string IpAddress3 { get; set; }
        [Column("Guest IP4", DataType.String)]
        public string IpAddress4 { get; set; }
        /// <summary>
        /// Boot and provisioning times are plain strings, so any formatting happens before the row
        /// is filled.
        /// </summary>
        [Column("Boot Time", DataType.String)]
        public string BootTime { get; set; }
        [Column("Date Provisioned", DataType.String)]
        public string DateProvisioned { get; set; }
        [Column("Image Backup", DataType.String)]
        public string ImageBackup { get; set; }
    }
}
