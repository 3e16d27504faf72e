/*
 * Builds one row per SQL managed instance in id order, copying its fields and deriving network and
 * pool names from '/'-separated resource ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class SqlManagedInstanceDataSource : ISheetDataSource<SqlManagedInstance>
    {
        public IList<SqlManagedInstance> GetRows(AzureRoot azureRoot)
        {
            var instances = new List<SqlManagedInstance>();

            // The sort by id fixes the row order; a missing collection gives an empty list.
            var managedDatabases = azureRoot?.Resources?.Databases?.ManagedInstances?.OrderBy(i => i.Id);

            if (managedDatabases == null)
                return instances;

            foreach (var database in managedDatabases)
            {
                var data = new SqlManagedInstance
                {
                    Name = database.Name,
                    Id = database.Id,
                    State = database.State,
                    Location = database.Location,
                    Sku = database.Sku?.Name,
                    Tier = database.Sku?.Tier,
                    VCores = database.VCores,
                    StorageGB = Math.Round(Convert.ToDouble(database.StorageGB), 2),
                    SubnetId = database.SubnetId,
                    InstancePoolId = database.InstancePoolId
                };

                // Each name is the segment after an exact, case-sensitive "virtualNetworks" or
                // "subnets" segment; for ".../virtualNetworks/v1/subnets/s1" it gives
                // "virtualNetworks/v1" and "subnets/s1".
                if (!string.IsNullOrWhiteSpace(database.SubnetId))
                {
                    var splitResult = database.SubnetId.Split('/');
                    var virtualNetworkIndex = Array.FindIndex(splitResult, 0, x => x == "virtualNetworks");
                    // The length check skips a keyword that is the last segment, leaving the name
                    // unset.
                    if (virtualNetworkIndex > -1 && splitResult.Length > virtualNetworkIndex + 1)
                    {
                        data.VirtualNetworkName = $"virtualNetworks/{splitResult[virtualNetworkIndex+1]}";
                    }

                    var subnetIndex = Array.FindIndex(splitResult, 0, x => x == "subnets");
                    if (subnetIndex > -1 && splitResult.Length > subnetIndex + 1)
                    {
                        data.SubnetName = $"subnets/{splitResult[subnetIndex + 1]}";
                    }
                }

                if (!string.IsNullOrWhiteSpace(database.InstancePoolId))
                {
                    var splitResult = database.InstancePoolId.Split('/');
                    var ipPoolIndex = Array.FindIndex(splitResult, 0, x => x == "instancePools");
                    if (ipPoolIndex > -1 && splitResult.Length > ipPoolIndex + 1)
                    {
                        // Unlike the network names, the pool name is stored without its
                        // "instancePools/" prefix.
                        data.InstancePoolName = $"{splitResult[ipPoolIndex+1]}";
                    }
                }
                instances.Add(data);
            }
            return instances;
        }
    }
}
