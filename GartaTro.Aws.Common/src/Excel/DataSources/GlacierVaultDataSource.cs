/*
 * Turns each named S3 Glacier vault into a GlacierVaults row, converting its size from bytes to
 * MiB and keeping the source order.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Helpers;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class GlacierVaultDataSource : ISheetDataSource<GlacierVaults>
    {
        public IList<GlacierVaults> GetRows(AwsRoot awsRoot)
        {
            var vaultsList = new List<GlacierVaults>();

            foreach (Vault vault in awsRoot.Resources.S3Glacier.Vaults)
            {
                if (!string.IsNullOrWhiteSpace(vault.Name))
                {
                    vaultsList.Add(new GlacierVaults
                    {
                        VaultName = vault.Name,
                        Region = vault.Region,
                        ARN = vault.Arn,
                        NumberofArchives = vault.NumberOfArchives,
                        TotalSizeMb = (int)UnitConverter.Convert(vault.SizeInBytes, Metric.B, Metric.MiB),
                    });
                }
            }

            return vaultsList;
        }
    }
}
