/*
 * Builds one Efs spreadsheet row per named EFS file system, copying its identity and mode fields
 * and converting its three byte sizes to MiB through UnitConverter.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using Efs = GartaTro.Aws.Common.Excel.Models.Efs;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EfsDataSource : ISheetDataSource<Efs>
    {
        public IList<Efs> GetRows(AwsRoot awsRoot)
        {
            var efsList = new List<Efs>();

            foreach (FileSystem fileSystem in awsRoot.Resources.Efs.FileSystems)
            {
                // File systems with a blank name produce no row. No sort is applied, so rows keep
                // the order of the source list.
                if (!string.IsNullOrWhiteSpace(fileSystem.Name))
                {
                    efsList.Add(new Efs
                    {
                        Name = fileSystem.Name,
                        Region = fileSystem.Region,
                        ARN = fileSystem.Arn,
                        PerformanceMode = fileSystem.PerformanceMode,
                        ThroughputMode = fileSystem.ThroughputMode,
                        StandardSizeMB = UnitConverter.Convert(fileSystem.StandardSizeInBytes, Metric.B, Metric.MiB),
                        InfrequentAccessSizeMB = UnitConverter.Convert(fileSystem.InfrequentAccessSizeInBytes, Metric.B, Metric.MiB),
                        TotalSizeMB = UnitConverter.Convert(fileSystem.TotalSizeInBytes, Metric.B, Metric.MiB)
                    });
                }
            }

            return efsList;
        }
    }
}
