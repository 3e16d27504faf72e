using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// Processor description for a machine, written as a "cpu" element. A machine can list several
    /// of these. The cores attribute is an int and clockSpeed is a double in gigahertz.
    /// </summary>
    [Serializable]
    public class Cpu
    {
        /// <summary>
        /// Cpu Description
        /// </summary>
        [XmlAttribute("description")]
        public string Description { get; set; }

        /// <summary>
        /// Cpu Cores
        /// </summary>
        [XmlAttribute("cores")]
        public int CoresCount { get; set; }

        /// <summary>
        /// Cpu Clock Speed GHz
        /// </summary>
        [XmlAttribute("clockSpeed")]
        public double ClockSpeedGhz { get; set; }
    }
}
