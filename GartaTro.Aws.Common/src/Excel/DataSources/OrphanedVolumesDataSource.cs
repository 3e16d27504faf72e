/*
 * Turns the orphaned EBS volumes in an AwsRoot into OrphanedVolumes sheet rows, one per volume
 * with a non-blank VolumeId, in source order. Capacity is converted from GiB to MiB, and a missing
 * source snapshot id becomes an empty string.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class OrphanedVolumesDataSource : ISheetDataSource<OrphanedVolumes>
    {
        public IList<OrphanedVolumes> GetRows(AwsRoot awsRoot)
        {
            var output = new List<OrphanedVolumes>();

            // This path has no null checks, so the root, its Resources, Ec2 and the volume list
            // must all be non-null.
            foreach (var volume in awsRoot.Resources.Ec2.OrphanedEbsVolumes)
            {
                // check if VolumeId is null or empty
                if (!string.IsNullOrWhiteSpace(volume.VolumeId))
                {

                    output.Add(new OrphanedVolumes
                    {
                        VolumeId = volume.VolumeId,
                        IsBoot = volume.IsBoot,
                        CapacityMB = (int)UnitConverter.Convert(volume.SizeInGb, Metric.GiB, Metric.MiB),
                        Encrypted = volume.Encrypted,
                        PeakSupportedIOPS = volume.PeakSupportedIops,
                        CreatedFromSnapShotID = ToString(volume.CreatedFromSnapshotId),
                        VolumeType = volume.VolumeType,
                        VolumeAvailabilityZone = volume.AvailabilityZone,
                        Region = volume.Region
                    });
                }
            }

            return output;
        }

        // helper function that will return an empty string if a null value is passed in.
        private string ToString(object value)
        {
            // Used for CreatedFromSnapshotId, so a volume with no source snapshot gets an empty
            // cell rather than null.
            if (value == null) return "";

            else return value.ToString();
        }
    }
}
