/*
 * Declares XML-serializable types for a list of monitoring entries. Entries holds one mixed list
 * whose items are written as entry, macentry or netentry elements according to their runtime type.
 * MacEntry carries one machine sample as XML attributes.
 */
namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    using System.Xml.Serialization;
    using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
    using System;
    using System.Collections.Generic;

    [System.SerializableAttribute()]
    public class Entries {

        /// <summary>
        /// The list starts empty, so a newly made Entries has a list ready for adding items before
        /// any is set.
        /// </summary>
        public Entries()
        {
            EntryList = new List<BaseEntry>();
        }

        /// <summary>
        /// XmlSerializer chooses the element name from each item's runtime type when writing, and
        /// when reading it maps each element name back to that type.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("entry", typeof(Entry))]
        [System.Xml.Serialization.XmlElementAttribute("macentry", typeof(MacEntry))]
        [System.Xml.Serialization.XmlElementAttribute("netentry", typeof(NetEntry))]
        public List<BaseEntry> EntryList
        {
            get;
            set;
        }
    }

    [System.SerializableAttribute()]
    public class MacEntry : BaseEntry
    {
        [System.Xml.Serialization.XmlAttribute("machine")]
        public int MachineId { get; set; }

        [System.Xml.Serialization.XmlAttribute("freeMem")]
        public long FreePhysicalMemoryKb { get; set; }

        [System.Xml.Serialization.XmlAttribute("cpu")]
        public double CpuUsagePercentage { get; set; }

        [System.Xml.Serialization.XmlAttribute("max")]
        public double MaximumCpuUsagePercentage { get; set; }

        [System.Xml.Serialization.XmlAttribute("pfs")]
        public int PageFaultsPerSecond { get; set; }

        [System.Xml.Serialization.XmlAttribute("sc")]
        public int SaturatedCoresCount { get; set; }

        [System.Xml.Serialization.XmlAttribute("ts")]
        public long Ticks { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create MacEntry when reading.
        /// </summary>
        public MacEntry()
        {
        }
    }
}
