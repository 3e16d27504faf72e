/*
 * Builds a performance query spec for one managed object from a list of metric ids, an interval,
 * and an optional sample count and time window. It takes no session and only checks arguments
 * before the lazily built model assembles the spec.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class PerfQuerySpecController : IPerfQuerySpecController
    {
        private readonly Lazy<IPerfQuerySpecModel> _model;

        public PerfQuerySpecController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IPerfQuerySpecModel>(() => vSphereModelFactory.GetPerfQuerySpecModel());
        }

        /// <summary>
        /// With the defaults, the spec asks for the realtime interval, at most one sample and no
        /// start or end time; maxSample may be null and is forwarded as null.
        /// </summary>
        public IPerfQuerySpec Get(ManagedObjectReference managedObjectReference,
            List<PerfMetricId> performanceMetrics,
            PerfQuerySpecInterval intervalId = PerfQuerySpecInterval.Realtime,
            int? maxSample = 1,
            DateTime? startTime = null,
            DateTime? endTime = null)
        {
            if (managedObjectReference == null)
                throw new ArgumentNullException(nameof(managedObjectReference));

            if (performanceMetrics == null)
                throw new ArgumentNullException(nameof(performanceMetrics));

            // Unlike the array checks in the other controllers, this one refuses an empty list as
            // well as a null one.
            if (performanceMetrics.Count == 0)
                throw new ArgumentException("Performance metrics list cannot be empty.", nameof(performanceMetrics));

            return _model.Value.Get(managedObjectReference, performanceMetrics, intervalId, maxSample, startTime, endTime);
        }
    }
}
