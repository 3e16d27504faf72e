/*
 * Describes one performance query: the target entity and the metric ids to fetch. It also takes an
 * optional interval id, a sample cap and a start and end time, each nullable so it can be left
 * unset.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.DomainObjects.Impl;

public class PerfQuerySpec : IPerfQuerySpec
{
    public ManagedObjectReference Entity
    {
        get;
        set;
    }

    public List<PerfMetricId> MetricId
    {
        get;
        set;
    }

    public int? IntervalId
    {
        get;
        set;
    }

    public int? MaxSample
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
}
