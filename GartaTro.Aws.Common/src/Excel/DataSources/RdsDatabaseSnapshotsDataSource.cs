/*
 * Builds RdsDbSnapshot rows from the RDS snapshots in an AwsRoot, skipping any snapshot whose
 * SnapshotId is blank. Rows are returned sorted by RdsInstanceId, then SnapshotId, so snapshots of
 * the same instance sit together. A null root, Resources, Rds or snapshot list yields an empty
 * list instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;

using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;


namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class RdsDatabaseSnapshotsDataSource : ISheetDataSource<RdsDbSnapshot>
    {
        public IList<RdsDbSnapshot> GetRows(AwsRoot awsRoot)
        {
            List<RdsDbSnapshot> output = new List<RdsDbSnapshot>();

            List<DatabaseSnapshot> snapshots = awsRoot?.Resources?.Rds?.Snapshots;
            if (snapshots != null)
            {
                foreach (var snapshot in snapshots)
                {
                    // check if SnapShotId is null or empty
                    if (!string.IsNullOrWhiteSpace(snapshot.SnapshotId))
                    {
                        RdsDbSnapshot databaseSnapshot = new RdsDbSnapshot
                        {
                            RdsInstanceId = snapshot.RdsInstanceId,
                            Engine = snapshot.Engine,
                            AllocatedStorageGb = snapshot.AllocatedStorage,
                            Region = snapshot.Region,
                            SnapshotId = snapshot.SnapshotId,
                            CreatedTime = snapshot.SnapshotCreateTime,
                            Status = snapshot.Status,
                            SnapshotType = snapshot.Type,
                            StorageType = snapshot.StorageType,
                            Encrypted = snapshot.Encrypted.GetValueOrDefault()
                        };
                        output.Add(databaseSnapshot);
                    }

                }
            }
            // Sorting uses the default string comparer, so a null RdsInstanceId sorts first;
            // OrderBy is stable, so rows with equal keys keep their input order.
            return output.OrderBy(s => s.RdsInstanceId).ThenBy(s => s.SnapshotId).ToList();
        }
    }
}
