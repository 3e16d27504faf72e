/*
 * Collects four JSON lists about unmanaged objects: the objects themselves, their readers, their
 * snapshots and snapshot storage statistics. All four start empty, GetTotalItems adds their
 * lengths, and CollectEndpoints registers each under its property name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models.UnmanagedObjects
{
    [ExcludeFromCodeCoverage]
    public class UnmanagedObjectsResponse : CollectorResponseBase
    {
        /// <summary>
        /// Items stay raw JSON objects with no typed model, so every property they hold is written
        /// out as is on export.
        /// </summary>
        public List<JObject> UnmanagedObjects { get; set; } = new List<JObject>();

        public List<JObject> UnmanagedObjectsReaders { get; set; } = new List<JObject>();

        public List<JObject> UnmanagedObjectsSnapshots { get; set; } = new List<JObject>();

        public List<JObject> UnmanagedObjectsSnapshotsStorageStats { get; set; } = new List<JObject>();

        public UnmanagedObjectsResponse() : base(RubrikResourceType.UnmanagedObjects)
        {
        }

        public override int GetTotalItems()
        {
            // For example, 5 objects, 5 reader rows, 12 snapshots and 12 storage rows give 34.
            return this.UnmanagedObjects.Count + this.UnmanagedObjectsReaders.Count +
                   this.UnmanagedObjectsSnapshots.Count + this.UnmanagedObjectsSnapshotsStorageStats.Count;
        }

        public override void CollectEndpoints()
        {
            this.EndpointsToSerialize.Add(nameof(UnmanagedObjects), this.UnmanagedObjects);
            this.EndpointsToSerialize.Add(nameof(UnmanagedObjectsReaders), this.UnmanagedObjectsReaders);
            this.EndpointsToSerialize.Add(nameof(UnmanagedObjectsSnapshots), this.UnmanagedObjectsSnapshots);
            EndpointsToSerialize.Add(nameof(UnmanagedObjectsSnapshotsStorageStats),
                this.UnmanagedObjectsSnapshotsStorageStats);
        }
    }
}
