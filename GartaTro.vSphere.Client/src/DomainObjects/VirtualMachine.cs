/*
 * Collects what is known about one virtual machine: ids and names, OS, CPU and memory sizing, and
 * power and connection state. It also records boot and provisioning times, tools version, custom
 * attributes, and guest network and disk details.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class VirtualMachine
{
    public string? ManagedObjectId
    {
        get;
        set;
    }

    public string? Name
    {
        get;
        set;
    }

    public string Hostname
    {
        get;
        set;
    }

    public string OperatingSystem
    {
        get;
        set;
    }

    /// <summary>
    /// Nullable, so an unknown card count stays distinct from zero; CoresPerSocket is nullable in
    /// the same way, unlike CpuCount.
    /// </summary>
    public int? EthernetCardCount
    {
        get;
        set;
    }

    public int CpuCount
    {
        get;
        set;
    }

    public int? CoresPerSocket
    {
        get;
        set;
    }

    /// <summary>
    /// The memory values are in mebibytes while UnsharedCapacityBytes is in bytes, so convert them
    /// before comparing.
    /// </summary>
    public long MemoryMib
    {
        get;
        set;
    }

    public long MemoryUsedMib
    {
        get;
        set;
    }

    public long ConsumedMemoryMib
    {
        get;
        set;
    }

    public long UnsharedCapacityBytes
    {
        get;
        set;
    }

    public bool IsTemplate
    {
        get;
        set;
    }

    /// <summary>
    /// IsRunning and PowerState are set separately, and nothing here keeps them in step.
    /// </summary>
    public bool IsRunning
    {
        get;
        set;
    }

    public string? PowerState
    {
        get;
        set;
    }

    public string? ConnectionState
    {
        get;
        set;
    }

    public DateTime BootTime
    {
        get;
        set;
    }

    public DateTime DateProvisioned
    {
        get;
        set;
    }

    public string EvteToToolsVersion
    {
        get;
        set;
    }

    public string ImageBackup
    {
        get;
        set;
    }

    /// <summary>
    /// A string-to-string map that no constructor creates, so it starts null.
    /// </summary>
    public Dictionary<string, string> CustomAttributes
    {
        get;
        set;
    }

    public string? Uuid
    {
        get;
        set;
    }

    public string? InstanceUuid
    {
        get;
        set;
    }

    public List<GuestNetworkInformation>? GuestNetworks
    {
        get;
        set;
    }

    public List<Disk>? Disks
    {
        get;
        set;
    }
        
    public List<GuestDisk>? GuestDisks
    {
        get;
        set;
    }
}
