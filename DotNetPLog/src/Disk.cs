/*
 * Describes one disk by name, identifiers, serial number and capacity figures, linked back to its
 * Server and carrying an IntPtr handle.
 */
using System;

namespace DotNetPLog
{
    public class Disk
    {
        public string Name { get; set; }
        public uint Id { get; set; }
        public uint ClusterId { get; set; }
        public ulong CapacityBytes { get; set; }
        public ulong CapacityUsed { get; set; }
        public ulong CapacityFree { get; set; }
        public string SerialNumber { get; set; }
        public Server Server { get; set; }
        public IntPtr Handle { get; set; }
    }
}
