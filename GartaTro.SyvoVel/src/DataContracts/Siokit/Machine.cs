using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{
    /// <summary>
    /// A machine in the log. Its Id is the key that Device.MachineId, NetworkInterface.MachineId
    /// and HostedBy point to. The child lists are written in their Order values, cpu, app, process
    /// and then custom, so changing those numbers changes the element order in the output.
    /// </summary>
    [Serializable]
    public class Machine
    {
        /// <summary>
        /// Machine Id
        /// </summary>
        [XmlAttribute("id")]
        public int Id { get; set; }

        /// <summary>
        /// Machine Name
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Operating System
        /// </summary>
        [XmlAttribute("os")]
        public string OperatingSystem { get; set; }

        /// <summary>
        /// Protocol
        /// </summary>
        [XmlAttribute("protocol")]
        public string Protocol { get; set; }

        /// <summary>
        /// Physical Memory
        /// </summary>
        [XmlAttribute("physMem")]
        public double PhysicalMemoryKb { get; set; }

        /// <summary>
        /// Number of 100Mb network adapters
        /// </summary>
        [XmlAttribute("net100Mb")]
        public int NetworkAdaptersCount100Mb { get; set; }

        /// <summary>
        /// Number of 1Gb network adapters
        /// </summary>
        [XmlAttribute("net1Gb")]
        public int NetworkAdaptersCount1Gb { get; set; }

        /// <summary>
        /// Number of 10Gb network adapters
        /// </summary>
        [XmlAttribute("net10Gb")]
        public int NetworkAdaptersCount10Gb { get; set; }

        /// <summary>
        /// Machine domain name
        /// </summary>
        [XmlAttribute("domain")]
        public string Domain { get; set; }

        /// <summary>
        /// Machine Manufacturer
        /// </summary>
        [XmlAttribute("manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Machine Model
        /// </summary>
        [XmlAttribute("model")]
        public string Model { get; set; }

        /// <summary>
        /// Machine Serial Number
        /// </summary>
        [XmlAttribute("serviceTag")]
        public string ServiceTag { get; set; }
        
        /// <summary>
        /// Cluster Name
        /// </summary>
        [XmlAttribute("cluster")]
        public string Cluster { get; set; }

        /// <summary>
        /// Current Machine is Virtual
        /// </summary>
        [XmlAttribute("virtual")]
        public bool IsVirtual { get; set; }

        /// <summary>
        /// For a virtualized machine, the id the machine is running on 
        /// </summary>
        [XmlAttribute("hostedBy")]
        public int HostedBy { get; set; }
        /// <summary>
        /// Current Machine is hosting other virtual machines
        /// </summary>
        [XmlAttribute("hostsVMs")]
        public bool HostsVirtualMachines { get; set; }
        /// <summary>
        /// Number of guest virt machines hosted by the current machine
        /// </summary>
        [XmlAttribute("gvmcount")]
        public int GuestVirtualMachineCount { get; set; }
        /// <summary>
        /// Queue Depth Not Supported
        /// </summary>
        [XmlAttribute("nosupqueuedepth")]
        public bool QueueDepthSupported { get; set; }
        /// <summary>
        /// Read and Write Latency Measurements not Supported
        /// </summary>
        [XmlAttribute("nosupsplitlatency")]
        public bool ReadWriteLatencyMeasurementsSupported { get; set; }
        /// <summary>
        /// Does the machine provide data about normalized percent on a saturated core?
        /// </summary>
        [XmlAttribute("nosupsatcore")]
        public bool SaturatedCoredSupported { get; set; }
        /// <summary>
        /// Total number of connection errors. If this number is greater than 0 it means that not all counters are available 
        /// (for example, a Hyper-V guest will have no physical memory counter but other counter should be available) 
        /// or that the machine can only be access via port 22 without password!
        /// </summary>
        [XmlAttribute("connErrors")]
        public int ConnectionErrorsCount { get; set; }

        /// <summary>
        /// Cpu Info
        /// </summary>
        [XmlElement("cpu", Order = 1)]
        public List<Cpu> CpuList { get; set; }

        /// <summary>
        /// Applications Installed
        /// </summary>
        [XmlElement("app", Order = 2)]
        public List<Application> Applications { get; set; }

        /// <summary>
        /// Running Processes
        /// </summary>
        [XmlElement("process", Order = 3)]
        public List<Process> Processes { get; set; }

        /// <summary>
        /// Custom Properties
        /// </summary>
        [XmlElement("custom", Order = 4)]
        public List<CustomProperty> CustomProperties { get; set; }

    }

}
