/*
 * Gathers what is known about one host system. This covers naming, boot time, connection and
 * configuration state, the assigned license, OS and version, and hardware vendor data. It also
 * covers memory, CPU, adapters, IP addresses, SCSI LUNs, GPUs, vSAN disk names and node UUID, and
 * the ids of the virtual machines it runs. Units differ between properties: MemoryBytes is in
 * bytes, but MemoryAllocationReservationMb is in megabytes.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class HostSystem
{
    /// <summary>
    /// Starts the adapter and GPU lists empty so callers can add to them at once. Every other list
    /// on this class starts null, so check it before use.
    /// </summary>
    public HostSystem()
    {
        PhysicalNetworkAdapters = new List<NetworkAdapter>();
        Gpus = new List<Gpu>();
    }

    public string ManagedObjectId
    {
        get;
        set;
    }

    public string? Name
    {
        get;
        set;
    }

    public string? NetworkHostname
    {
        get;
        set;
    }

    public string? Domain
    {
        get;
        set;
    }

    public DateTime BootTime
    {
        get;
        set;
    }

    public string? ConnectionState
    {
        get;
        set;
    }

    public string? ConfigurationStatus
    {
        get;
        set;
    }

    public string? AssignedLicenseName
    {
        get;
        set;
    }

    public string? OperatingSystem
    {
        get;
        set;
    }

    public string? Version
    {
        get;
        set;
    }

    public List<NetworkAdapter> PhysicalNetworkAdapters
    {
        get;
        set;
    }

    public string? Manufacturer
    {
        get;
        set;
    }

    public string? Model
    {
        get;
        set;
    }

    public string? SerialNumber
    {
        get;
        set;
    }
    
    public int NetworkInterfaceCount
    {
        get;
        set;
    }

    public int HostBusAdapterCount
    {
        get;
        set;
    }

    public long MemoryBytes
    {
        get;
        set;
    }

    /// <summary>
    /// Holds ids only; the matching VirtualMachine objects must be found by ManagedObjectId.
    /// </summary>
    public IEnumerable<string>? VirtualMachineManagedIds
    {
        get;
        set;
    }

    public CpuInfo CpuInfo
    {
        get;
        set;
    }

    public List<IpAddress>? IpAddresses
    {
        get;
        set;
    }

    public List<ScsiLun>? ScsiLun
    {
        get;
        set;
    }

    public List<Gpu>? Gpus
    {
        get;
        set;
    }

    /// <summary>
    /// Holds canonical name strings, the same form as ScsiLun.CanonicalName, so the two can be
    /// matched.
    /// </summary>
    public List<string>? VSanDisksCanonicalNames
    {
        get;
        set;
    }

    public long MemoryAllocationReservationMb
    {
        get;
        set;
    }

    public string VsanNodeUuid
    {
        get;
        set;
    }
    
    /// <summary>
    /// A plain integer with no unit given here; it is set separately from any PerfProviderSummary.
    /// </summary>
    public int RefreshRate
    {
        get;
        set;
    }
}
