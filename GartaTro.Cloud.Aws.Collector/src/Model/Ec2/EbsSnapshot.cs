/*
 * Describes one EBS snapshot. Orphaned starts as true, and JsonIgnore keeps it out of Json.NET
 * output.
 */
using Newtonsoft.Json;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class EbsSnapshot
    {
        public string Region { get; set; }

        public string SnapshotId { get; set; }

        public string Description { get; set; }

        public int VolumeSizeInGb { get; set; }

        [JsonIgnore]
        public bool Orphaned { get; set; } = true;
    }
}
