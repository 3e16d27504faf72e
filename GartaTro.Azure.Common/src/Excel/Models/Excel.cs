/*
 * Row shapes for an Excel export of Azure inventory: load balancers with their VMs, managed disks,
 * network interfaces, scale sets and their instances, SQL databases and elastic pools. Each class
 * is tagged with a Sheet attribute that names its worksheet, and each public property with a
 * Column attribute that gives the header text and, where set, a numeric DataType or a column
 * Width. The classes hold only settable properties and no logic, so callers must fill every value
 * before export. VM, network and location fields recur across several sheets, so rows on different
 * sheets can be matched by their shared ID columns.
 */
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using System;

namespace GartaTro.Azure.Common.Excel.Models
{

    /// <summary>
    /// One row pairs a VM with one load balancer and one backend pool, so a VM that sits in several
    /// pools appears on several rows.
    /// </summary>
    [Sheet("Load Balancers")]
    public class LoadBalancer
    {
        [Column(Name = "VM Name")]
        public string VmName { get; set; }
        [Column(Name = "VM ID")]
        public string VmId { get; set; }
        [Column(Name = "VM State")]
        public string VmState { get; set; }

        [Column(Name = "Load Balancer Name")]
        public string LoadBalancerName { get; set; }
        [Column(Name = "Load Balancer ID")]
        public string LoadBalancerId { get; set; }
        [Column(Name = "SKU Name")]
        public string SkuName { get; set; }
        [Column(Name = "Location")]
        public string Location { get; set; }

        [Column(Name = "Backend Address Pool Name")]
        public string BackendPoolName { get; set; }
        [Column(Name = "Backend Address pool ID")]
        public string BackendPoolId { get; set; }
        /// <summary>
        /// The property is named PublicId, but it fills the "Public IP" column.
        /// </summary>
        [Column(Name = "Public IP")]
        public string PublicId { get; set; }
        /// <summary>
        /// This is a string rather than a bool, so the cell shows whatever text the caller writes,
        /// not a TRUE/FALSE value.
        /// </summary>
        [Column(Name = "Attached to Scale Set VM?")]
        public string AttachedToScaleSetVm { get; set; }
    }

    /// <summary>
    /// One row per disk, with the owning VM's name, size and status repeated beside each of its
    /// disks.
    /// </summary>
    [Sheet("Azure Disks")]
    public class Disk
    {
        [Column(Name = "VM Name")]
        public string VmName { get; set; }
        [Column(Name = "VM ID")]
        public string VmId { get; set; }
        /// <summary>
        /// This Column has no Name, unlike the other columns here, so its header falls to the
        /// library's default for an unnamed column.
        /// </summary>
        [Column]
        public string Location { get; set; }
        [Column(Name = "VM Status")]
        public string VmStatus { get; set; }
        [Column(Name = "VM Size")]
        public string VmSize { get; set; }
        [Column(Name = "Disk Name")]
        public string Name { get; set; }
        [Column(Name = "Disk ID")]
        public string Id { get; set; }
        [Column(Name = "Disk Type")]
        public string Type { get; set; }
        /// <summary>
        /// The header states the unit as GiB, so Size must already be in GiB when it is set.
        /// DataType.Number marks the cell as numeric rather than text, which also applies to the
        /// IOPS and throughput caps below.
        /// </summary>
        [Column(Name = "Disk Size (GiB)", DataType = DataType.Number)]
        public double Size { get; set; }
        [Column(Name = "Disk IOPS Cap", DataType = DataType.Number)]
        public double Iops { get; set; }
        [Column(Name = "Disk Throughput Cap (MB/s)", DataType = DataType.Number)]
        public double Throughput { get; set; }
        [Column(Name = "SKU")]
        public string Sku { get; set; }
        [Column(Name = "Tier")]
        public string Tier { get; set; }
        [Column(Name = "Disk State")]
        public string State { get; set; }
        [Column(Name = "Encryption Type")]
        public string EncryptionType { get; set; }
    }

    /// <summary>
    /// One row per network interface of a VM, together with its subnet, virtual network and IP
    /// addresses.
    /// </summary>
    [Sheet("Network Interfaces")]
    public class NetworkInterfaceRow
    {
        [Column(Name = "VM Name")]
        public string VmName { get; set; }
        [Column(Name = "VM Id")]
        public string VmId { get; set; }
        [Column(Name = "Location")]
        public string Location { get; set; }
        [Column(Name = "VM Size")]
        public string VmSize { get; set; }
        [Column(Name = "VM Status")]
        public string VmStatus { get; set; }
        /// <summary>
        /// Width = 70 widens only the interface and subnet ID and name columns, since full Azure
        /// resource IDs are long. The other columns keep the library's default width.
        /// </summary>
        [Column(Name = "Network Interface ID", Width = 70)]
        public string NetworkInterfaceId { get; set; }
        [Column(Name = "Network Interface Name", Width = 70)]
        public string NetworkInterfaceName { get; set; }
        [Column(Name = "Virtual Network ID")]
        public string VirtualNetworkId { get; set; }
        [Column(Name = "Virtual Network Name")]
        public string VirtualNetworkName { get; set; }
        [Column(Name = "Subnet ID", Width = 70)]
        public string SubnetId { get; set; }
        [Column(Name = "Subnet Name", Width = 70)]
        public string SubnetName { get; set; }
        [Column(Name = "Public IP")]
        public string PublicIp { get; set; }
        [Column(Name = "Private IP")]
        public string PrivateIp { get; set; }
        /// <summary>
        /// Primary is kept as text, like AttachedToScaleSetVm, and is not a boolean cell.
        /// </summary>
        [Column(Name = "Primary")]
        public string Primary { get; set; }
    }



    /// <summary>
    /// One row per scale set. NumberOfVms is set apart from Capacity, so the two can differ.
    /// </summary>
    [Sheet("Scale Sets")]
    public class ScaleSet
    {
        [Column(Name = "Scale Set Name")]
        public string Name { get; set; }
        [Column(Name = "Scale Set ID")]
        public string Id { get; set; }
        [Column(Name = "SKU")]
        public string Sku { get; set; }
        /// <summary>
        /// Capacity is the only nullable number in these models. A null value is allowed, unlike
        /// the non-null long and int columns, which hold 0 when they are not set.
        /// </summary>
        [Column(Name = "Scale Set Capacity", DataType = DataType.Number)]
        public long? Capacity { get; set; }
        [Column(Name = "Unique ID")]
        public string UniqueId { get; set; }
        [Column(Name = "Image URN")]
        public string ImageURN { get; set; }
        [Column(Name = "Location")]
        public string Location { get; set; }
        [Column(Name = "Number of VMs", DataType = DataType.Number)]
        public int NumberOfVms { get; set; }
    }

    /// <summary>
    /// One row per scale set instance. ScaleSetId and ScaleSetName at the end tie each row back to
    /// its row on the "Scale Sets" sheet.
    /// </summary>
    [Sheet("Scale Set VMs")]
    public class ScaleSetVm
    {
        [Column(Name = "VM Name")]
        public string Name { get; set; }
        /// <summary>
        /// InstanceId is an int here, so it is written as a number rather than as the text form the
        /// other ID columns use.
        /// </summary>
        [Column(Name = "InstanceId",DataType = DataType.Number)]
        public int InstanceId { get; set; }
        [Column(Name = "ID")]
        public string Id { get; set; }
        /// <summary>
        /// vmId sits beside Id with a lowercase header that matches the property name as it stands.
        /// These are two separate columns.
        /// </summary>
        [Column(Name = "vmId")]
        public string vmId { get; set; }
        [Column(Name = "SKU")]
        public string Sku { get; set; }
        [Column(Name = "OS Disk Size (GB)", DataType = DataType.Number)]
        public long OSDiskSizeGB { get; set; }
        /// <summary>
        /// This column holds one total across all of the instance's data disks, not one value per
        /// disk.
        /// </summary>
        [Column(Name = "Total Data Disks Size (GB)", DataType = DataType.Number)]
        public long DataDiskSize { get; set; }
        [Column(Name = "Image URN")]
        public string ImageURN { get; set; }
        [Column(Name = "Location")]
        public string Location { get; set; }

        [Column(Name = "Virtual Network ID")]
        public string VirtualNetworkId { get; set; }
        [Column(Name = "Virtual Network Name")]
        public string VirtualNetworkName { get; set; }
        [Column(Name = "Network Interface ID")]
        public string NetworkInterfaceId { get; set; }
        [Column(Name = "Network Interface Name")]
        public string NetworkInterfaceName { get; set; }
        [Column(Name = "Subnet ID")]
        public string SubnetId { get; set; }
        [Column(Name = "Subnet Name")]
        public string SubnetName { get; set; }

        [Column(Name = "Scale Set ID")]
        public string ScaleSetId { get; set; }
        [Column(Name = "Scale Set Name")]
        public string ScaleSetName { get; set; }
    }

    /// <summary>
    /// Server fields repeat on each database row, so a server with three databases gives three
    /// rows.
    /// </summary>
    [Sheet("Azure SQL Database")]
    public class SqlDatabase
    {
        [Column(Name = "Server Name")]
        public string ServerName { get; set; }
        [Column(Name = "Server ID")]
        public string ServerId { get; set; }
        [Column(Name = "Server State")]
        public string ServerState { get; set; }
        [Column(Name = "Location")]
        public string Location { get; set; }
        [Column(Name = "Server Kind")]
        public string ServerKind { get; set; }

        [Column(Name = "Database Name")]
        public string DatabaseName { get; set; }
        /// <summary>
        /// ID and databaseId are two separate columns, filled from the Id and DatabaseId
        /// properties.
        /// </summary>
        [Column(Name = "ID")]
        public string Id { get; set; }
        [Column(Name = "Database Kind")]
        public string DatabaseKind { get; set; }
        [Column(Name = "databaseId")]
        public string DatabaseId { get; set; }
        /// <summary>
        /// Max size is labelled GiB, while the scale set and elastic pool storage columns say GB,
        /// so each value must be set in the unit its header names.
        /// </summary>
        [Column(Name = "Database Max Size (GiB)", DataType = DataType.Number)]
        public long DatabaseMaxSize { get; set; }
        [Column(Name = "Database Status")]
        public string DatabaseStatus { get; set; }
        [Column(Name = "Default Secondary Location")]
        public string DefaultSecondaryLocation { get; set; }
        [Column(Name = "Edition")]
        public string Edition { get; set; }
        [Column(Name = "Service Objective")]
        public string ServiceObjective { get; set; }
        /// <summary>
        /// ElasticPoolName links a database row to a row on the "SQL Elastic Pools" sheet that has
        /// the same Elastic Pool Name.
        /// </summary>
        [Column(Name = "Elastic Pool Name")]
        public string ElasticPoolName { get; set; }
    }

    [Sheet("SQL Elastic Pools")]
    public class SqlElasticPool
    {
        [Column(Name = "Elastic Pool Name")]
        public string Name { get; set; }
        [Column(Name = "ID")]
        public string Id { get; set; }
        [Column(Name = "State")]
        public string State { get; set; }
        [Column(Name = "Location")]
        public string Location { get; set; }
        [Column(Name = "Edition")]
        public string Edition { get; set; }

        /// <summary>
        /// Dtu, MaxDtu and MinDtu are plain longs, so a pool with no such value shows 0 in these
        /// cells, not a blank.
        /// </summary>
        [Column(Name = "DTU", DataType = DataType.Number)]
        public long Dtu { get; set; }
        [Column(Name = "Max DTU", DataType = DataType.Number)]
        public long MaxDtu { get; set; }
        [Column(Name = "Min DTU", DataType = DataType.Number)]
        public long MinDtu { get; set; }
        [Column(Name = "Storage (GB)",DataType = DataType.Number)]
        public long StorageGB { get; set; }
    }
}
