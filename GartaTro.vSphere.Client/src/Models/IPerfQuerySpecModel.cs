/*
 * Builds a performance query spec for one entity and one list of metrics. It defaults to the
 * 20-second realtime interval, one sample, and no time window.
 */
using System;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IPerfQuerySpecModel
    {
        IPerfQuerySpec Get(ManagedObjectReference managedObjectReference,
            List<PerfMetricId> performanceMetrics,
            PerfQuerySpecInterval intervalId = PerfQuerySpecInterval.Realtime,
            int? maxSample = 1,
            DateTime? startTime = default,
            DateTime? endTime = default);
    }
}
