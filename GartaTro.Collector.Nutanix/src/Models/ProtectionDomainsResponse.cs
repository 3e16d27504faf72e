/*
 * Gathers every protection-related result: domains, consistency groups, snapshots, schedules,
 * pending actions, replications, unprotected VMs, per-origin stats and one status object. Each is
 * registered as a separate endpoint for serialization, and the item count adds all of them
 * together.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class ProtectionDomainsResponse : CollectorResponseBase
    {
        public List<JObject> ProtectionDomains { get; set; } = new List<JObject>();
        public List<JObject> ConsistencyGroups { get; set; } = new List<JObject>();
        public List<JObject> DrSnapshots { get; set; } = new List<JObject>();
        public List<JObject> OobSchedules { get; set; } = new List<JObject>();
        public List<JObject> PendingActions { get; set; } = new List<JObject>();
        public List<JObject> Replications { get; set; } = new List<JObject>();
        public List<JObject> PendingReplications { get; set; } = new List<JObject>();
        /// <summary>
        /// A single object rather than a list; its property count, not one, feeds TotalItems.
        /// </summary>
        public JObject Status { get; set; } = new JObject();
        public List<JObject> UnprotectedVms { get; set; } = new List<JObject>();
        public List<Stats> Stats { get; set; } = new List<Stats>();

        public ProtectionDomainsResponse() : base(NutanixResourceType.ProtectionDomains) { }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("List", ProtectionDomains);
            EndpointsToSerialize.Add("ConsistencyGroups", ConsistencyGroups);
            // DrSnapshots is published under the shorter endpoint key Snapshots.
            EndpointsToSerialize.Add("Snapshots", DrSnapshots);
            EndpointsToSerialize.Add("OobSchedules", OobSchedules);
            EndpointsToSerialize.Add("PendingActions", PendingActions);
            EndpointsToSerialize.Add("Replications", Replications);
            EndpointsToSerialize.Add("PendingReplications", PendingReplications);
            // The status object is registered even when it has no properties; only a null value is
            // skipped by the per-endpoint writer.
            EndpointsToSerialize.Add("Status", Status);
            EndpointsToSerialize.Add("UnprotectedVms", UnprotectedVms);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// Each list adds its length and Status adds its property count, with null treated as zero;
        /// for example 2 domains, 1 consistency group, 5 snapshots, a status with 3 properties and
        /// 2 stats, with the rest empty, give 13.
        /// </summary>
        public override int TotalItems => (ProtectionDomains?.Count ?? 0)
                                              + (ConsistencyGroups?.Count ?? 0)
                                              + (DrSnapshots?.Count ?? 0)
                                              + (OobSchedules?.Count ?? 0)
                                              + (PendingActions?.Count ?? 0)
                                              + (Replications?.Count ?? 0)
                                              + (PendingReplications?.Count ?? 0)
                                              + (Status?.Count ?? 0)
                                              + (UnprotectedVms?.Count ?? 0)
                                              + (Stats?.Count ?? 0);
    }
}
