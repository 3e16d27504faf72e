/*
 * Maps the EC2 volume snapshots in an AwsRoot to VolumeSnapshot rows, dropping snapshots with a
 * blank SnapshotId and returning an empty list when any level of the path is null. Rows are sorted
 * by VolumeId, then SnapshotId, so all snapshots of one volume appear together.
 */
using System.Collections.Generic;
using System.Linq;

using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class VolumeSnapshotsDataSource : ISheetDataSource<VolumeSnapshot>
    {
        public IList<VolumeSnapshot> GetRows(AwsRoot awsRoot)
        {
            List<VolumeSnapshot> output = new List<VolumeSnapshot>();

            List<Ec2VolumeSnapshot> snapshots = awsRoot?.Resources?.Ec2?.Ec2VolumeSnapshots;
            if (snapshots != null)
            {
                foreach (var snapshot in snapshots)
                {
                    // check if SnapShotId is null or empty
                    if (!string.IsNullOrWhiteSpace(snapshot.SnapshotId))
                    {
                        VolumeSnapshot databaseSnapshot = new VolumeSnapshot
                        {
                            VolumeId = snapshot.VolumeId,
                            SnapshotId = snapshot.SnapshotId,
                            CapacityMb = (int)UnitConverter.Convert(snapshot.VolumeSizeGb, Helpers.Metric.GiB, Helpers.Metric.MiB),
                            State = snapshot.State,
                            StartTime = snapshot.StartTime
                        };
                        output.Add(databaseSnapshot);
                    }
                }
            }
            return output.OrderBy(s => s.VolumeId).ThenBy(s => s.SnapshotId).ToList();
        }
    }
}
