/*
 * Describes a cluster by its managed object id, name and parent folder id. It links to its hosts
 * and datastores by id and records whether vSAN is on, together with vSAN capacity.
 */
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects;

public class ClusterComputeResource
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

    public string? ParentFolderManagedObjectId
    {
        get;
        set;
    }

    public List<string>? HostSystemManagedObjectIds
    {
        get;
        set;
    }

    public List<string>? DatastoreManagedObjectIds
    {
        get;
        set;
    }

    public bool IsVSan
    {
        get;
        set;
    }

    /// <summary>
    /// Both vSAN capacity values are nullable, so a figure that was never reported stays distinct
    /// from a reported zero.
    /// </summary>
    public long? VSanTotalCapacityBytes
    {
        get;
        set;
    }

    public long? VSanFreeCapacityBytes
    {
        get;
        set;
    }

    /// <summary>
    /// Keyed by host system managed object id; each value lists the SCSI LUNs for that host.
    /// </summary>
    public Dictionary<string, List<ScsiLun>>? HostSystemIdToVSanManagedDisksMap
    {
        get;
        set;
    }
}
