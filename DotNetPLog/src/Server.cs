/*
 * Holds plain data about one server, covering its CPU, memory, network interfaces and disks, plus
 * a descriptor for one EvteTo cluster. Both types only store values; nothing here checks or
 * derives them.
 */
using System;
using System.Collections.Generic;

namespace DotNetPLog
{
    public class Server
    {
        public Server()
        {
        }

        public string Name { get; set; }

        public string OperatingSystem { get; set; }

        public uint Id { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string ServiceTag { get; set; }

        public string Domain { get; set; }

        public string ClusterName { get; set; }

        public double PhysicalMemoryMBs { get; set; }

        public uint GuestVMCount { get; set; }

        /// <summary>
        /// The three NoSupport flags start false, so a server reads as supporting split latency,
        /// queue depth and saturated cores until one of them is set.
        /// </summary>
        public bool NoSupportSplitLatency { get; set; }

        public bool NoSuppportQueueDepth { get; set; }

        public bool NoSupportSaturatedCores { get; set; }

        public int Interfaces1Gb { get; set; }

        public int Interfaces10Gb { get; set; }

        public int Interfaces100Mb { get; set; }

        /// <summary>
        /// Disks is a field set to an empty list, so it is not null on a new Server, while
        /// NetworkInterfaces stays null until it is assigned.
        /// </summary>
        public List<Disk> Disks = new List<Disk>();

        public bool HostsVMs { get; set; }

        public NetworkInterface[] NetworkInterfaces { get; set; }

        //CPU Information
        public string CpuDescription { get; set; }

        public int CpuTotalCores { get; set; }

        public int CpuCount { get; set; }

        public bool IsVirtual { get; set; }

        public bool IsGuestVMPerfEnabled { get; set; }
    }

    /// <summary>
    /// Describes one EvteTo cluster; only Selected can change after construction.
    /// </summary>
    public class EvtetoClusterDescriptor
    {
        public readonly string DatacenterName;
        public readonly string ClusterName;
        public readonly string MorValue;
        public readonly string MorType;
        public bool Selected;
        public readonly int Index;

        /// <summary>
        /// Every value but Selected goes into a readonly field, so changing a name, reference or
        /// index needs a new descriptor.
        /// </summary>
        public EvtetoClusterDescriptor(string datacenterName, string clusterName, string morValue, string morType, bool selected, int index)
        {
            DatacenterName = datacenterName;
            ClusterName = clusterName;
            MorValue = morValue;
            MorType = morType;
            Selected = selected;
            Index = index;
        }
    }
}
