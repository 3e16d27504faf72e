using System;
using System.Xml.Serialization;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// One network sample for an adapter. Rates are in kilobytes per second, so 1250 rx is about 10
    /// megabits per second.
    /// </summary>
    [Serializable]
    public class NetEntry : BaseEntry
    {
        /// <summary>
        /// NIC Id corresponding with the device in the xml
        /// </summary>
        [XmlAttribute("net")]
        public int NetworkInterfaceId { get; set; }
        /// <summary>
        /// Average KBytes Received Per Sec
        /// </summary>
        [XmlAttribute("rx")]
        public double ReceivedKbPersec { get; set; }
        /// <summary>
        /// Average KBytes Sent Per Sec
        /// </summary>
        [XmlAttribute("tx")]
        public double SentKbPersec { get; set; }
        /// <summary>
        /// Timestamp in ticks
        /// </summary>
        [XmlAttribute("ts")]
        public long Ticks { get; set; }
    }
}
