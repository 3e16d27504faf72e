using System.Collections.Generic;
using System.Security;
namespace GartaTro.SyvoVel.DomainObjects
{
    /// <summary>
    /// Holds what is known of a target server; Password stays a SecureString in memory.
    /// </summary>
    public class Server
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ServerAddress {get; set;}
        public string OperatingSystem { get; set; }
        public string Domain { get; set; }
        public string Username { get; set; }
        public SecureString Password { get; set; }
        public CommunicationProtocol CommunicationProtocol { get; set; }
        public bool IsVirtual { get; set; }
        public bool IsHypervisor { get; set; }
        public IEnumerable<Disk> Disks { get; set; }
        public int GuestVirtualMachinesCount { get; set; }
        public Cluster Cluster { get; set; }
        /// <summary>
        /// The credential discovery reached the server with; its protocol sorts the server into
        /// the discovery lists.
        /// </summary>
        public IRemoteCredential RemoteCredential { get; set; }
        /// <summary>
        /// Discovery facts kept by name, for example "DiscoveryEndpoint" (the address the user
        /// entered), "VCenterInstanceUuid" and "CaptureGuestVmPerformance" ("True"/"False").
        /// </summary>
        public Dictionary<string, string> ServerAttributes { get; set; }
    }
}
