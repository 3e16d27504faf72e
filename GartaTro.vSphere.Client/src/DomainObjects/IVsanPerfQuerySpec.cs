/*
 * Describes one vSAN performance query: the target entity, the entity reference id, the metric
 * labels and an optional time window.
 */
using System;

namespace GartaTro.vSphere.Client.DomainObjects
{
    public interface IVsanPerfQuerySpec
    {
        ManagedObjectReference Entity { get; }
        string EntityReferenceId { get; }
        string[] Labels { get; }
        DateTime? StartTime { get; }
        DateTime? EndTime { get; }
    }
}
