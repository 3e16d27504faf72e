using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// A disk or VMFS volume. Id is the key that Entry.DeviceId points to, and MachineId points to
    /// Machine.Id. Capacity is Blocks times BlockSize, so 1,000,000 blocks of 4096 bytes come to
    /// 4,096,000,000 bytes. Nothing here forces BlocksFree plus BlocksUsed to equal Blocks.
    /// </summary>
    [Serializable]
    public class Device
    {
        /// <summary>
        /// Disk or VMFS Id
        /// </summary>
        [XmlAttribute("id")]
        public int Id { get; set; }
        /// <summary>
        /// Machine Id (for Disk =&gt; Machine, For VMFS assign to a separate virt machine)
        /// </summary>
        [XmlAttribute("machineID")]
        public int MachineId { get; set; }
        /// <summary>
        /// Cluster Id (for machines in a cluster)
        /// </summary>
        [XmlAttribute("clusterId")]
        public int ClusterId { get; set; }
        /// <summary>
        /// Device Name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// Storage Vendor Name
        /// </summary>
        [XmlAttribute("vendor")]
        public string Vendor { get; set; }
        /// <summary>
        /// Block size in bytes. This is different than Disk Block Size!
        /// </summary>
        [XmlAttribute("blockSize")]
        public long BlockSize { get; set; }
        /// <summary>
        /// Total number of blocks
        /// </summary>
        [XmlAttribute("blocks")]
        public long Blocks { get; set; }
        /// <summary>
        /// Total number of free blocks
        /// </summary>
        [XmlAttribute("blocksFree")]
        public long BlocksFree { get; set; }
        /// <summary>
        /// Total number of used blocks
        /// </summary>
        [XmlAttribute("blocksUsed")]
        public long BlocksUsed { get; set; }
        /// <summary>
        /// Complete Percentage of current scrub (-1 if not doing scrub)
        /// </summary>
        [XmlAttribute("scrubs")]
        public int Scrubs { get; set; }
        /// <summary>
        /// For Fibre Channel drives, e.g. '21:0:00:11:22:33:44:55'
        /// </summary>
        [XmlAttribute("hba")]
        public string Hba { get; set; }
        /// <summary>
        /// For Fibre Channel drives e.g. '50:06:01:61:3D:A0:30:7C'
        /// </summary>
        [XmlAttribute("wwn")]
        public string Wwn { get; set; }
        /// <summary>
        /// Written only when it is not null.
        /// </summary>
        [XmlAttribute("serialNumber")]
        public string SerialNumber { get; set; }
    }

}
