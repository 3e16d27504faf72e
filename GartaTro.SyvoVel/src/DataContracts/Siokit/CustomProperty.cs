/*
 * Holds one name/value pair read from XML attributes; both are strings, so the reader must parse
 * any typed value itself.
 */
using System;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    [Serializable]
    public class CustomProperty
    {
        /// <summary>
        /// Property Name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Property Value
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
