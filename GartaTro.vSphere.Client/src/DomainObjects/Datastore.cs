/*
 * Describes a datastore: its identity, type, accessibility, capacity and free space in bytes as
 * doubles, and its URL. Id or name lists link it to disks, hosts and virtual machines.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class Datastore
{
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

    public string? Type
    {
        get;
        set;
    }

    /// <summary>
    /// Nullable, so an unreported value stays distinct from false; IsAccessible has no such unknown
    /// state.
    /// </summary>
    public bool? MultipleHostAccess
    {
        get;
        set;
    }

    public bool IsAccessible
    {
        get;
        set;
    }

    public double CapacityBytes
    {
        get;
        set;
    }

    public double FreeCapacityBytes
    {
        get;
        set;
    }

    public string Url
    {
        get;
        set;
    }

    public IEnumerable<string>? DiskNames
    {
        get;
        set;
    }

    public IEnumerable<string>? DatastoreHostManagedIds
    {
        get;
        set;
    }

    public IEnumerable<string>? VirtualMachineManagedIds
    {
        get;
        set;
    }
}
