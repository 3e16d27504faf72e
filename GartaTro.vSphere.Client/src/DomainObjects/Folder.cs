/*
 * Pairs a folder's managed object id with references to its children, each given as a type and
 * value.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class Folder
{
    public string? ManagedObjectId
    {
        get;
        set;
    }

    public List<ManagedObjectReference>? ChildManagedObjectReferences
    {
        get;
        set;
    }
}
