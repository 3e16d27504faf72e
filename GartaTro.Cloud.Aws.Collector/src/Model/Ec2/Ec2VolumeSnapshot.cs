/*
 * Holds one volume snapshot record. StartTime and State are kept as plain strings, so no date
 * parsing happens here.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class Ec2VolumeSnapshot
    {
        public string VolumeId { get; set; }

        public int VolumeSizeGb { get; set; }

        public string SnapshotId { get; set; }

        public string StartTime { get; set; }

        public string State { get; set; }
    }
}
