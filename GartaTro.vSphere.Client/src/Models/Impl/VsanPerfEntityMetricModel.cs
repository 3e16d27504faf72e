/*
 * Runs a vSAN performance query. Get maps the domain query spec into a proxy request aimed at the
 * vSAN performance manager, with the spec's entity as the cluster. It sends the request through a
 * port type created from the caller's session. Translate then converts the returned CSV metrics
 * into domain objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Facades;
using GartaTro.vSphere.vSan.Proxy;
using ManagedObjectReference = GartaTro.vSphere.vSan.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class VsanPerfEntityMetricModel : IVsanPerfEntityMetricModel
    {
        private readonly IVsanhealthPortTypeFactory _vsanhealthPortTypeFactory;

        public VsanPerfEntityMetricModel(IVsanhealthPortTypeFactory vsanhealthPortTypeFactory)
        {
            _vsanhealthPortTypeFactory = vsanhealthPortTypeFactory;
        }

        /// <summary>
        /// Retrieve a collection of metrics based on the specified query spec query.
        /// </summary>
        /// <param name="session">Current user session object.</param>
        /// <param name="vsanPerfQuerySpec">Specified perf query spec obtained via the GetVsanPerfQuerySpec controller.</param>
        /// <returns>List of VsanPerfEntityMetricCsv.</returns>
        public async Task<List<VsanPerfEntityMetricCsv>> Get(DomainObjects.Impl.ClientSession session, IVsanPerfQuerySpec vsanPerfQuerySpec)
        {
            // The request targets a fixed performance manager reference, while the cluster
            // reference is copied from the spec's entity type and value.
            var queryPerfRequest = new VsanPerfQueryPerfRequest()
            {
                _this = new ManagedObjectReference()
                {
                    type = "VsanPerformanceManager", Value = "vsan-performance-manager"
                },
                cluster = new ManagedObjectReference()
                {
                    type = vsanPerfQuerySpec.Entity.Type, Value = vsanPerfQuerySpec.Entity.Value
                },
                querySpecs = new[]
                {
                    new VsanPerfQuerySpec()
                    {
                        // An unset time becomes DateTime.MinValue, but its Specified flag is
                        // false, so the XML serializer omits that field. Example: StartTime null
                        // gives startTime MinValue and startTimeSpecified false.
                        startTime = vsanPerfQuerySpec.StartTime.GetValueOrDefault(),
                        endTime = vsanPerfQuerySpec.EndTime.GetValueOrDefault(),
                        entityRefId = vsanPerfQuerySpec.EntityReferenceId,
                        labels = vsanPerfQuerySpec.Labels ?? null,
                        startTimeSpecified = vsanPerfQuerySpec.StartTime.HasValue,
                        endTimeSpecified = vsanPerfQuerySpec.EndTime.HasValue
                    }
                }
            };

            // A new port type is created from the session on every call. A null response gives a
            // null returnval, which Translate turns into an empty list.
            var response = await _vsanhealthPortTypeFactory.Create(session).VsanPerfQueryPerfAsync(queryPerfRequest);

            return Translate(response?.returnval);
        }
        /// <summary>
        /// Null input gives an empty list, never null. Metrics with no value array are dropped.
        /// Each remaining series keeps its metric label and its values string unchanged.
        /// </summary>
        private List<VsanPerfEntityMetricCsv> Translate(VsanPerfEntityMetricCSV[] proxyMetrics)
        {
            if (proxyMetrics == null)
            {
                return new List<VsanPerfEntityMetricCsv>();
            }

            return proxyMetrics
                .Where(metric => metric.value != null)
                .Select(metric =>
                    new VsanPerfEntityMetricCsv()
                    {
                        EntityReferenceId = metric.entityRefId,
                        SampleInfo = metric.sampleInfo,
                        Values = metric.value.Select(value =>
                            new VsanPerfEntityMetricSeriesCsv()
                            {
                                Label = value.metricId.label,
                                Value = value.values,
                            }).ToArray()
                    }).ToList();
        }
    }
}
