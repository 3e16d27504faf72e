/*
 * Holds the raw JSON results gathered for protection domains, with one collection per endpoint.
 * The endpoints are the domain list, consistency groups, snapshots, schedules, pending actions,
 * replications, status, unprotected VMs and stats. CollectEndpoints registers each collection
 * under a key in EndpointsToSerialize. The by-endpoint JSON writer calls it and writes one "{type
 * key}-{key}.json" file per non-null entry. TotalItems sums the collection sizes and counts a null
 * collection as zero.
 */
using GartaTro.Collector.Nutanix.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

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
        /// Status is a single object, not a list, so in TotalItems it contributes its number of
        /// top-level properties.
        /// </summary>
        public JObject Status { get; set; } = new JObject();

        public List<JObject> UnprotectedVms { get; set; } = new List<JObject>();

        /// <summary>
        /// Each Stats entry counts as one item, however many results it holds.
        /// </summary>
        public List<Stats> Stats { get; set; } = new List<Stats>();
               
        public ProtectionDomainsResponse()
            : base(NutanixResourceType.ProtectionDomains)
        {
        }

        public override void CollectEndpoints()
        {
            // Keys become file-name suffixes, so each key used here must differ from the others.
            EndpointsToSerialize.Add("List", ProtectionDomains);
            EndpointsToSerialize.Add("ConsistencyGroups", ConsistencyGroups);
            // DrSnapshots is published under the shorter key "Snapshots", which gives the file
            // suffix "-Snapshots.json".
            EndpointsToSerialize.Add("Snapshots", DrSnapshots);
            EndpointsToSerialize.Add("OobSchedules", OobSchedules);
            EndpointsToSerialize.Add("PendingActions", PendingActions);
            EndpointsToSerialize.Add("Replications", Replications);
            EndpointsToSerialize.Add("PendingReplications", PendingReplications);
            EndpointsToSerialize.Add("Status", Status);
            EndpointsToSerialize.Add("UnprotectedVms", UnprotectedVms);
            EndpointsToSerialize.Add("Stats", Stats);
        }

        /// <summary>
        /// For example, 2 domains, 5 stats, a Status with 3 properties and everything else empty
        /// gives 2 + 5 + 3 = 10.
        /// </summary>
        public override int TotalItems => (ProtectionDomains == null ? 0 : ProtectionDomains.Count) +
            (ConsistencyGroups == null ? 0 : ConsistencyGroups.Count) +
            (DrSnapshots == null ? 0 : DrSnapshots.Count) +
            (OobSchedules == null ? 0 : OobSchedules.Count) +
            (PendingActions == null ? 0 : PendingActions.Count) +
            (Replications == null ? 0 : Replications.Count) +
            (PendingReplications == null ? 0 : PendingReplications.Count) +
            (Status == null ? 0 : Status.Count) +
            (UnprotectedVms == null ? 0 : UnprotectedVms.Count) +
            (Stats == null ? 0 : Stats.Count);
    }
}
