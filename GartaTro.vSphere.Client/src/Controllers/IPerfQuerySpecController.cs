/*
 * Builds a performance query spec for one entity and one list of metrics. By default it asks for
 * the realtime interval of 20 seconds and a single sample, with no start or end time.
 */
using System;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IPerfQuerySpecController
    {
        IPerfQuerySpec Get(ManagedObjectReference managedObjectReference,
            List<PerfMetricId> performanceMetrics,
            PerfQuerySpecInterval intervalId = PerfQuerySpecInterval.Realtime,
            int? maxSample = 1,
            DateTime? startTime = default,
            DateTime? endTime = default);
    }
}
