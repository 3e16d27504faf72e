/*
 * Maps an installed application's name and version from XML attributes; a machine holds a list of
 * these read from its app elements.
 */
using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    [Serializable]
    public class Application
    {
        /// <summary>
        /// Name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// Version
        /// </summary>
        [XmlAttribute("version")]
        public string Version { get; set; }
    }
}
