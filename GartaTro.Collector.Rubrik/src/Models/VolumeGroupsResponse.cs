/*
 * Collects volume group data for the VolumeGroups resource type in five JSON lists: summaries,
 * details, snapshots, snapshot mounts and snapshot storage statistics. GetTotalItems adds the five
 * lengths, and CollectEndpoints registers each list under its property name for per-endpoint
 * export.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class VolumeGroupsResponse : CollectorResponseBase
    {
        public List<JObject> VolumeGroupSummary { get; set; } = new List<JObject>();
        public List<JObject> VolumeGroupsDetail { get; set; } = new List<JObject>();
        public List<JObject> VolumeGroupsSnapshots { get; set; } = new List<JObject>();
        public List<JObject> VolumeGroupsSnapshotMounts { get; set; } = new List<JObject>();
        public List<JObject> VolumeGroupsSnapshotStorageStats { get; set; } = new List<JObject>();

        public VolumeGroupsResponse() : base(RubrikResourceType.VolumeGroups)
        {
        }

        public override int GetTotalItems()
        {
            // The sum follows a different order from the declarations but gives the same total; 3
            // groups with 3 details, 9 snapshots, 1 mount and 9 storage rows give 25.
            return this.VolumeGroupSummary.Count + this.VolumeGroupsDetail.Count + this.VolumeGroupsSnapshotMounts.Count + this.VolumeGroupsSnapshots.Count +
                   this.VolumeGroupsSnapshotStorageStats.Count;
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(VolumeGroupSummary), this.VolumeGroupSummary);
            this.EndpointsToSerialize.Add(nameof(VolumeGroupsDetail), this.VolumeGroupsDetail);
            this.EndpointsToSerialize.Add(nameof(VolumeGroupsSnapshots), this.VolumeGroupsSnapshots);
            this.EndpointsToSerialize.Add(nameof(VolumeGroupsSnapshotMounts), this.VolumeGroupsSnapshotMounts);
            this.EndpointsToSerialize.Add(nameof(VolumeGroupsSnapshotStorageStats), this.VolumeGroupsSnapshotStorageStats);
        }
    }
}
