/*
 * Defines one row of the Azure VMs worksheet. Each property tagged with Column becomes a column,
 * and the attribute supplies its header, Excel data type, optional width and body style; the Sheet
 * attribute names the sheet. Values arrive as plain strings and numbers flattened from the nested
 * API models, including sizes, network, subnet and availability-set details. The numeric columns
 * are non-nullable, so a nullable source value needs a number such as 0 chosen before it is
 * assigned.
 */
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using GartaTro.ExcelGeneration.Attributes;

namespace GartaTro.Azure.Common.Excel.Models 
{
    [Sheet("Azure VMs", false, true)]
    public class AzureVm
    {
        [Column(name: "VM Name", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VmName { get; set; }
        /// <summary>
        /// Width 70 is set here and on the other long ID and name columns; the remaining columns
        /// pass no width.
        /// </summary>
        [Column(name: "ID", dataType: DataType.Text, width: 70, defaultStyle: DefaultStyleIndex.Body)]
        public string Id { get; set; }
        [Column(name: "vmId", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VmId { get; set; }
        [Column(name: "VM State", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VmState { get; set; }
        [Column(name: "VM Size", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VmSize { get; set; }
        [Column(name: "CPU Cores", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public int CpuCores { get; set; }
        /// <summary>
        /// The header promises MiB, so the stored number must already be in MiB; for 8 GiB of
        /// memory that is 8192.
        /// </summary>
        [Column(name: "Memory (MiB)", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public long Memory { get; set; }
        /// <summary>
        /// The header is in GiB while HardwareProfile reports OsDiskSizeInMB, so a value taken from
        /// there must be divided by 1024 first: 30720 MB becomes 30.
        /// </summary>
        [Column(name: "OS Disk Size (GiB)", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public int OsDiskSize { get; set; }
        [Column(name: "Resource Disk Size (MiB)", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public long ResourceDiskSize { get; set; }
        [Column(name: "Max Data Disk Count", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public int MaxDataDiskCount { get; set; }
        /// <summary>
        /// Holds one total in GiB across all data disks; for example, disks of 128 and 256 GiB give
        /// 384.
        /// </summary>
        [Column(name: "Total Data Disks Size (GiB)", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public int TotalDataDisksSize { get; set; }
        /// <summary>
        /// One text cell for the whole image reference, which can be built from the publisher,
        /// offer, SKU and version parts in ImageReference.
        /// </summary>
        [Column(name: "Image URN", dataType: DataType.Text, width: 70, defaultStyle: DefaultStyleIndex.Body)]
        public string ImageUrn { get; set; }
        [Column(name:"Location", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string Location { get; set; }
        [Column(name: "Virtual Network ID", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string VirtualNetworkId { get; set; }
        /// <summary>
        /// Unlike every other property here, it carries no Column attribute.
        /// </summary>
        public string VirtualNetworkName { get; set; }
        [Column(name: "Network Interface ID", dataType: DataType.Text, width: 70, defaultStyle: DefaultStyleIndex.Body)]
        public string NetworkInterfaceId { get; set; }
        [Column(name: "Network Interface Name", dataType: DataType.Text, width: 70, defaultStyle: DefaultStyleIndex.Body)]
        public string NetworkInterfaceName { get; set; }
        [Column(name: "Subnet ID", dataType: DataType.Text, width: 70, defaultStyle: DefaultStyleIndex.Body)]
        public string SubnetId { get; set; }
        [Column(name: "Subnet Name", dataType: DataType.Text, width: 70, defaultStyle: DefaultStyleIndex.Body)]
        public string SubnetName { get; set; }
        [Column(name: "Public IP", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string PublicIp { get; set; }
        [Column(name: "Private IP", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string PrivateIp { get; set; }
        [Column(name: "Availability Set ID", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string AvailabilitySetId { get; set; }
        [Column(name: "Availability Set Name", dataType: DataType.Text, defaultStyle: DefaultStyleIndex.Body)]
        public string AvailabilitySetName { get; set; }
        /// <summary>
        /// This and FaultDomainCount are int, while AvailabiltySet holds both as int?, so an absent
        /// count must be given a value when it is copied.
        /// </summary>
        [Column(name: "Update Domain Count", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public int UpdateDomainCount { get; set; }
        [Column(name: "Fault Domain Count", dataType: DataType.Number, defaultStyle: DefaultStyleIndex.Body)]
        public int FaultDomainCount { get; set; }
       
    }
}
