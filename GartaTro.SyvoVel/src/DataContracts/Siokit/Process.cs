using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// Per-machine process snapshot. The disk and page-fault values are per-second rates even
    /// though their names do not say so.
    /// </summary>
    [Serializable]
    public class Process
    {
        /// <summary>
        /// The friendly name of the process.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// the CPU percentage that is used, normalized by the number of cores
        /// </summary>
        [XmlAttribute("cpu")]
        public int CpuUsagePercentage { get; set; }

        /// <summary>
        /// the number of disk read bytes per sec that are used by the process.
        /// </summary>
        [XmlAttribute("r")]
        public long DiskReadBytes { get; set; }

        /// <summary>
        /// the number of disk write bytes per sec that are used by the process.
        /// </summary>
        [XmlAttribute("w")]
        public long DiskWriteBytes { get; set; }

        /// <summary>
        /// the number of page faults per sec that have happened.
        /// </summary>
        [XmlAttribute("pf")]
        public long PageFaults { get; set; }

        /// <summary>
        /// the current amount of memory being used by the process.
        /// </summary>
        [XmlAttribute("m")]
        public long MemoryUsedBytes { get; set; }

    }
}
