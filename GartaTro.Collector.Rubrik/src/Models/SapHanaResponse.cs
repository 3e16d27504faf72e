/*
 * Collects SAP HANA data for its resource type in six JSON lists: systems, databases, database
 * details, snapshots, missed snapshots and snapshot storage statistics. GetTotalItems sums all six
 * lengths. CollectEndpoints registers them under fixed keys prefixed with SapHana instead of the
 * property names, so per-endpoint export files carry those keys, for example a file ending in
 * -SapHanaDatabaseSnapshots.json for the Snapshots list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class SapHanaResponse : CollectorResponseBase
    {
        public List<JObject> Systems { get; set; } = new List<JObject>();
        public List<JObject> Databases { get; set; } = new List<JObject>();
        public List<JObject> DatabasesDetail { get; set; } = new List<JObject>();
        public List<JObject> Snapshots { get; set; } = new List<JObject>();
        public List<JObject> MissedSnapshots { get; set; } = new List<JObject>();
        public List<JObject> SnapshotStorageStats { get; set; } = new List<JObject>();

        public SapHanaResponse() : base(RubrikResourceType.SapHana)
        {
        }

        public override int GetTotalItems()
        {
            return this.Systems.Count + this.Databases.Count + this.DatabasesDetail.Count + this.Snapshots.Count +
                   this.MissedSnapshots.Count + this.SnapshotStorageStats.Count;
        }

        public override void CollectEndpoints()
        {
            // These key strings, not the property names, decide the exported file names, so
            // renaming a property does not change them.
            this.EndpointsToSerialize.Add("SapHanaSystems", Systems);
            this.EndpointsToSerialize.Add("SapHanaDatabases", Databases);
            this.EndpointsToSerialize.Add("SapHanaDatabaseSnapshots", Snapshots);
            this.EndpointsToSerialize.Add("SapHanaDatabaseMissedSnapshots", MissedSnapshots);
            this.EndpointsToSerialize.Add("SapHanaDatabasesDetail", DatabasesDetail);
            this.EndpointsToSerialize.Add("SapHanaDatabaseSnapshotsStorageStats", SnapshotStorageStats);
        }
    }
}
