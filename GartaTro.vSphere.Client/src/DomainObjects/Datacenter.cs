/*
 * Identifies a datacenter by managed object id and name. It points by id to its host folder, its
 * datastores and its virtual machines folder, and only the id is non-nullable.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class Datacenter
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

    public string? HostFolderManagedObjectId
    {
        get;
        set;
    }

    public List<string>? DatastoreManagedObjectIds
    {
        get;
        set;
    }

    public string? VirtualMachinesFolderManagedObjectId
    {
        get;
        set;
    }
}
