/*
 * Wraps the machines element, collecting each machine child into a list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    [Serializable]
    public class Machines
    {
        /// <summary>
        /// Machines
        /// </summary>
        [XmlElement("machine")]
        public List<Machine> MachineList { get; set; }

        public Machines()
        {
            // Creating the list here keeps it non-null when no machine children appear.
            MachineList = new List<Machine>();
        }
    }
}
