/*
 * Describes one row of the "EBS Volumes" worksheet, with the owning instance's identity columns
 * first and the volume's own details after them.
 */
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.Aws.Common.Excel.Models
{
    [Sheet("EBS Volumes", false, true)]
    public class Ec2Volume
    {
        [Column("EC2 Instance Name", DataType.String)]
        public string Name { get; set; }

        [Column("EC2 Instance ID", DataType.String)]
        public string InstanceId { get; set; }

        [Column(null, DataType.String)]
        public string State { get; set; }

        [Column("Instance Type", DataType.String)]
        public string Type { get; set; }

        [Column("Volume ID", DataType.String)]
        public string VolumneId { get; set; }

        [Column("IsBoot", DataType.String)]
        public bool IsBoot { get; set; }

        /// <summary>
        /// The size is an int under a MiB header and is tagged as a number column, like the IOPS
        /// value below.
        /// </summary>
        [Column("Capacity (MiB)", DataType.Number)]
        public int CapacityInMb { get; set; }

        /// <summary>
        /// This is a double rather than an int, so a non-whole IOPS figure fits without rounding.
        /// </summary>
        [Column("PeakSupportedIOPS", DataType.Number)]
        public double PeakSupportedIOPS { get; set; }

        [Column("CreatedFromSnapShotID", DataType.String)]
        public string CreatedFromSnapShotID { get; set; }

        [Column("volumeType", DataType.String)]
        public string VolumeType { get; set; }

        /// <summary>
        /// Holds the zone the volume itself is in; this model has no instance-level zone column.
        /// </summary>
        [Column("VolumeAvailabilityZone", DataType.String)]
        public string VolumeAvailabilityZone { get; set; }

        [Column("Encrypted", DataType.String)]
        public bool Encrypted { get; set; }
    }
}
