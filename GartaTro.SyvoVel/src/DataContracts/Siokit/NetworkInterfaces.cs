/*
 * Wraps the networkInterfaces element, collecting each networkInterface child into a list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    [Serializable]
    public class NetworkInterfaces
    {
        /// <summary>
        /// List of network interfaces
        /// </summary>
        [XmlElement("networkInterface")]
        public List<NetworkInterface> NetworkInterfaceList { get; set; }

        public NetworkInterfaces()
        {
            // Creating the list here keeps it non-null when the element has no networkInterface
            // children.
            NetworkInterfaceList = new List<NetworkInterface>();
        }
    }
}
