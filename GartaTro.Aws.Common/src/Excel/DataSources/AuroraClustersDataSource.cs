/*
 * Builds the rows of the Aurora clusters sheet from the collected AWS resource tree. GetRows walks
 * awsRoot.Resources.Rds.Clusters in source order and copies each cluster's fields into an
 * AuroraClusters row. GetInstanceIdentifier flattens that cluster's member instances into one text
 * cell.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class AuroraClustersDataSource : ISheetDataSource<AuroraClusters>
    {
        public IList<AuroraClusters> GetRows(AwsRoot awsRoot)
        {
            var data = new List<AuroraClusters> ();
            var rows = awsRoot.Resources.Rds.Clusters;

            foreach (var row in rows)
            {
                // Clusters whose identifier is null, empty or whitespace are skipped, so the sheet
                // can have fewer rows than the source list.
                if (!string.IsNullOrWhiteSpace(row.ClusterIdentifier))
                {
                    data.Add(new AuroraClusters
                    {
                        ClusterIdentifier = row.ClusterIdentifier,
                        ARN = row.Arn,
                        Status = row.Status,
                        Engine = row.Engine,
                        Region = row.Region,
                        InstanceIdentifier = GetInstanceIdentifier(row.Instances)
                    }) ;
                }
            }
            return data;
        }

        private string GetInstanceIdentifier(List<ClusterInstance> instances)
        {
            List<string> instanceIds = new List<string>();
            foreach (var instance in instances)
            {
                instanceIds.Add(instance.InstanceIdentifier);
            }
            // For instances "db-a" and "db-b" this gives "db-a, db-b". An empty list gives an
            // empty string.
            return string.Join(", ", instanceIds);
        }
    }
}
