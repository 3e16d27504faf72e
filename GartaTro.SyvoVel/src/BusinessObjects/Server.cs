/*
 * Describes a server by identity, operating system, hardware and communication protocol. It also
 * records virtualization details, such as whether the server is a hypervisor and how many guest
 * VMs it hosts.
 */
using GartaTro.SyvoVel.DomainObjects;
using System;

namespace GartaTro.SyvoVel.BusinessObjects
{
  public class Server
  {
    public string ServerName { get; set; }
    public string Domain { get; set; }
    public string OperatingSystem { get; set; }
    public string OperatingSystemVersion { get; set; }
    public CommunicationProtocol CommunicationProtocol { get; set; }
    public string ServiceTag { get; set; }
    public ulong MemoryBytes { get; set; }
    public string Manufacturer { get; set; }
    public string Model { get; set; }
    public string Cluster { get; set; }
    public bool IsVirtual { get; set; }
    public bool IsHypervisor { get; set; }
    /// <summary>
    /// HostedBy points to another Server instance, so a guest can link to its host. It is set
    /// independently of IsVirtual and stays null unless assigned.
    /// </summary>
    public Server HostedBy { get; set; }
    public bool HostsVirtualMachines { get; set; }
    public int GuestVirtualMachineCount { get; set; }
    public bool QueueDepthSupported { get; set; }
    public bool ReadWriteLatencyMeasurementsSupported { get; set; }
    public bool SaturatedCoreSupported { get; set; }
  }
}
