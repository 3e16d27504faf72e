/*
 * Wraps the devices element, collecting each device child into a list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    [Serializable]
    public class Devices
    {
        /// <summary>
        /// List of Device Objects
        /// </summary>
        [XmlElement("device")]
        public List<Device> DeviceList { get; set; }

        public Devices()
        {
            // Creating the list here keeps it non-null when no device children appear.
            DeviceList = new List<Device>();
        }
    }
}
