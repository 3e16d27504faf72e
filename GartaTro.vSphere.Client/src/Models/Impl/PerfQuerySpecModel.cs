/*
 * Builds a domain performance query spec from an entity reference, a list of metric ids and
 * sampling options, without making any server call. The result is what the entity metric model
 * later converts into a proxy query.
 */
using System;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models.Impl
{
    /// <summary>
    /// Model responsible for generating performance query specifications based on managed object references and performance metrics.
    /// </summary>
    public class PerfQuerySpecModel : IPerfQuerySpecModel
    {
        /// <summary>
        /// Generates a performance query specification based on the provided managed object reference and performance metrics.
        /// </summary>
        /// <param name="managedObjectReference">The managed object reference for which to generate the performance query specification.</param>
        /// <param name="performanceMetrics">The list of performance metric IDs to include in the query.</param>
        /// <param name="interval">The performance query interval.</param>
        /// <param name="maxSample">The maximum number of samples to retrieve.</param>
        /// <param name="startTime">The start time for the performance data retrieval.</param>
        /// <param name="endTime">The end time for the performance data retrieval.</param>
        /// <returns>A performance query specification containing the managed object, metrics, time range, and sampling details.</returns>
        public IPerfQuerySpec Get(
            ManagedObjectReference managedObjectReference,
            List<PerfMetricId> performanceMetrics,
            PerfQuerySpecInterval interval = PerfQuerySpecInterval.Realtime,
            int? maxSample = 1,
            DateTime? startTime = null,
            DateTime? endTime = null)
        {
            // IntervalId holds the enum's numeric value. A null maxSample becomes 1, so the spec
            // always carries a sample count. The caller's list is stored by reference, so later
            // changes to that list show up in the spec. Null start and end times are passed
            // through as null.
            return new PerfQuerySpec()
            {
                Entity = managedObjectReference,
                IntervalId = (int)interval,
                MaxSample = maxSample.GetValueOrDefault(1),
                MetricId = performanceMetrics,
                StartTime = startTime,
                EndTime = endTime
            };
        }
    }
}
