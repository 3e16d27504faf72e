using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// Network adapter, matched to samples through NetEntry.NetworkInterfaceId and to its machine
    /// through MachineId. Speed is in megabits, so a 10Gb link is 10000.
    /// </summary>
    [Serializable]
    public class NetworkInterface
    {

        /// <summary>
        /// Network interface id
        /// </summary>
        [XmlAttribute("id")]
        public int Id { get; set; }
        /// <summary>
        /// Machine Id
        /// </summary>
        [XmlAttribute("machine")]
        public int MachineId { get; set; }
        /// <summary>
        /// Network adapter name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// Link speed in megabits (e.g. 1Gb = 1000)
        /// </summary>
        [XmlAttribute("speed")]
        public ulong Speed { get; set; }
        /// <summary>
        /// Kept in memory only. It is never written to or read from the XML.
        /// </summary>
        [XmlIgnore]
        public string ConfigurationDescription { get; set; }

    }
}
