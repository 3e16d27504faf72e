/*
 * Holds a compute resource's managed object id, its name and the ids of its host systems. No
 * property has a default, so each starts null.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class ComputeResource
{
    public string ManagedObjectId
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public List<string> HostSystemManagedObjectIds
    {
        get;
        set;
    }
}
