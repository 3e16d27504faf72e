using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// Root "plog" document. The start time, end time and UTC offset are kept as plain strings, so
    /// XmlSerializer never parses or reformats them. Any formatting or time zone rule belongs to
    /// whoever writes and reads them. A null child collection leaves its element out of the output.
    /// </summary>
    [Serializable]
    [XmlRoot("plog")]
    public class PLog
    {
        /// <summary>
        /// Format Version
        /// </summary>
        [XmlAttribute("version")]
        public string Version { get; set; }

        /// <summary>
        /// Name of the collecting tool that generated the PLog
        /// </summary>
        [XmlAttribute("collector")]
        public string Collector { get; set; }

        /// <summary>
        /// Version of collecting tool that generated the PLog
        /// </summary>
        [XmlAttribute("collectorVersion")]
        public string CollectorVersion { get; set; }

        /// <summary>
        /// Date/Time the PLog started
        /// </summary>
        [XmlAttribute("localStart")]
        public string LocalStart { get; set; }

        /// <summary>
        /// Date/Time the PLog completed
        /// </summary>
        [XmlAttribute("localEnd")]
        public string LocalEnd { get; set; }

        /// <summary>
        /// Time zone information
        /// </summary>
        [XmlAttribute("utcOffset")]
        public string UtcOffset { get; set; }

        /// <summary>
        /// Server used for doing id resolution for Nimble and HP storage devices
        /// </summary>
        [XmlAttribute("webServer")]
        public string WebServer { get; set; }

        /// <summary>
        /// List of Machines
        /// </summary>
        [XmlElement("machines")]
        public Machines Machines { get; set; }

        /// <summary>
        /// List of devices used during collection.
        /// </summary>
        [XmlElement("devices")]
        public Devices Devices { get; set; }

        /// <summary>
        /// List of network interfaces
        /// </summary>
        [XmlElement("networkInterfaces")]
        public NetworkInterfaces NetworkInterfaces { get; set; }

        /// <summary>
        /// Collected data
        /// </summary>
        [XmlElement("entries")]
        public Entries Entries { get; set; }
    }
}
