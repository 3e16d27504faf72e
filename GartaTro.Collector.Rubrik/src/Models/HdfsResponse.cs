/*
 * Carries five lists of HDFS directory data, each written as a section named after its property,
 * and reports their combined length as the item total.
 */
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class HdfsResponse : CollectorResponseBase
    {
        public HdfsResponse() : base(RubrikResourceType.HDFS)
        {
        }

        /// <summary>
        /// None of the five lists is initialized, so all five must be assigned before
        /// GetTotalItems. Unlike FileSetResponse, an unset list is not treated as empty.
        /// </summary>
        public List<JObject> HDFSDirectoryInformation { get; set; }
        public List<JObject> HDFSDirectoryInformationDetail { get; set; }
        public List<JObject> HDFSDirectoryMissedSnapshotsDetail { get; set; }
        public List<JObject> HDFSDirectorySnapshotsDetail { get; set; }
        public List<JObject> HDFSDirectorySnapshotsStorageStats { get; set; }

        public override int GetTotalItems()
        {
            // For example, 3 directories, 3 details, 0 missed snapshots, 10 snapshots and 10
            // storage stats give 26.
            return HDFSDirectoryInformation.Count + HDFSDirectoryInformationDetail.Count + HDFSDirectoryMissedSnapshotsDetail.Count + HDFSDirectorySnapshotsDetail.Count + HDFSDirectorySnapshotsStorageStats.Count;
        }

        public override void CollectEndpoints()
        {
            EndpointsToSerialize.Add("HDFSDirectoryInformation", HDFSDirectoryInformation);
            EndpointsToSerialize.Add("HDFSDirectoryInformationDetail", HDFSDirectoryInformationDetail);
            EndpointsToSerialize.Add("HDFSDirectoryMissedSnapshotsDetail", HDFSDirectoryMissedSnapshotsDetail);
            EndpointsToSerialize.Add("HDFSDirectorySnapshotsDetail", HDFSDirectorySnapshotsDetail);
            EndpointsToSerialize.Add("HDFSDirectorySnapshotsStorageStats", HDFSDirectorySnapshotsStorageStats);
        }
    }
}
