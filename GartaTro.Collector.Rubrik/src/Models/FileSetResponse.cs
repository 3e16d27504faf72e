/*
 * Carries five lists of fileset data and writes each list as its own section. The item total is
 * the sum of all five list lengths.
 */
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class FileSetResponse : CollectorResponseBase
    {
        /// <summary>
        /// All five lists start empty, so an unset list counts zero and is written as an empty
        /// array.
        /// </summary>
        public List<JObject> FileSets { get; set; } = new List<JObject>();

        public List<JObject> FileSetsDetail { get; set; } = new List<JObject>();

        public List<JObject> MissedSnapshots { get; set; } = new List<JObject>();

        public List<JObject> Snapshots { get; set; } = new List<JObject>();

        public List<JObject> SnapshotsStorageStats { get; set; } = new List<JObject>();

        public FileSetResponse() : base(RubrikResourceType.FileSets)
        {
        }

        public override int GetTotalItems()
        {
            // For example, 2 filesets, 2 details, 5 snapshots, 1 missed snapshot and 5 storage
            // stats give 15.
            return FileSets.Count + MissedSnapshots.Count + Snapshots.Count + FileSetsDetail.Count + SnapshotsStorageStats.Count;
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("FileSets", FileSets);
            // The snapshot section names carry a FileSets prefix that the property names lack; for
            // example, MissedSnapshots becomes FileSetsMissedSnapshots.
            EndpointsToSerialize.Add("FileSetsMissedSnapshots", MissedSnapshots);
            EndpointsToSerialize.Add("FileSetsSnapshots", Snapshots);
            EndpointsToSerialize.Add("FileSetsDetail", FileSetsDetail);
            EndpointsToSerialize.Add("FileSetsSnapshotsStorageStats", SnapshotsStorageStats);
        }
    }
}
