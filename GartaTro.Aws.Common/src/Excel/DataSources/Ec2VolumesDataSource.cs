/*
 * Flattens EC2 instances into one spreadsheet row per attached volume, repeating the instance's
 * name, id, state and type on each of its volume rows.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using AwsInstance = GartaTro.Aws.Common.Models.Instance;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class Ec2VolumesDataSource : ISheetDataSource<Ec2Volume>
    {
        public IList<Ec2Volume> GetRows(AwsRoot awsRoot)
        {
            var volumes = new List<Ec2Volume>();
            foreach (AwsInstance item in awsRoot.Resources.Ec2.Instances.OrderBy(i => i.Name))
            {
                // Unnamed instances are skipped, and a named instance with an empty Volumes list
                // contributes no rows, so it is absent from this sheet.
                if (!string.IsNullOrWhiteSpace(item.Name))
                {
                    foreach (Volume volume in item.Volumes)
                    {
                        // Rows follow instance-name order from the sorted loop, then each
                        // instance's volume order. Capacity is converted from GiB to MiB and
                        // narrowed to int by the cast.
                        var ec2Volume = new Ec2Volume
                        {
                            Name = item.Name,
                            InstanceId = item.InstanceId,
                            State = item.State,
                            Type = item.InstanceType.Name,
                            VolumneId = volume.VolumeId,
                            IsBoot = volume.IsBoot,
                            CapacityInMb = (int)UnitConverter.Convert(volume.SizeInGb, Metric.GiB, Metric.MiB),
                            PeakSupportedIOPS = volume.PeakSupportedIops,
                            CreatedFromSnapShotID = volume.CreatedFromSnapshotId,
                            VolumeType = volume.VolumeType,
                            VolumeAvailabilityZone = volume.AvailabilityZone,
                            Encrypted = volume.Encrypted,
                        };

                        volumes.Add(ec2Volume);
                    }
                }
            }

            return volumes;
        }
    }
}
