/*
 * Describes a vSAN performance query by entity and entity reference id, with optional start and
 * end times and a string array of labels to request.
 */
using System;

namespace GartaTro.vSphere.Client.DomainObjects.Impl;

public class VsanPerfQuerySpec : IVsanPerfQuerySpec
{
    public ManagedObjectReference Entity
    {
        get;
        set;
    }

    public string EntityReferenceId
    {
        get;
        set;
    }

    public DateTime? StartTime
    {
        get;
        set;
    }

    public DateTime? EndTime
    {
        get;
        set;
    }

    public string[] Labels
    {
        get;
        set;
    }
}
