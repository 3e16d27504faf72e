/*
 * Describes one performance query: the entity, the metric ids, the interval length in seconds, the
 * sample limit and an optional time window. Any null field is left unspecified.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects
{
    public interface IPerfQuerySpec
    {
        ManagedObjectReference Entity { get; }
        List<PerfMetricId> MetricId { get; }
        int? IntervalId { get; }
        int? MaxSample { get; }
        DateTime? StartTime { get; }
        DateTime? EndTime { get; }
    }
}
