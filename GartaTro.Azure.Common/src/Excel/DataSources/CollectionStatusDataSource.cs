/*
 * Builds one collection-status row per region, reading the status of each resource type for that
 * region from azureRoot.Status. Regions come from the injected region manager, so the rows follow
 * its order and naming.
 */
using System.Collections.Generic;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Extensions;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class CollectionStatusDataSource : ISheetDataSource<CollectionStatus>
    {
        /// <summary>
        /// Supplies the region names that set both the number of rows and the keys used below.
        /// </summary>
        private readonly IAzureRegionManager _regionManager;

        public CollectionStatusDataSource(IAzureRegionManager regionManager)
        {
            _regionManager = regionManager.ThrowIfArgumentIsNull(nameof(regionManager));
        }

        public IList<CollectionStatus> GetRows(AzureRoot azureRoot)
        {
            var rows = new List<CollectionStatus>();
            // An empty region list yields no rows.
            var regions = _regionManager.GetRegionList();

            foreach (var region in regions)
            {
                // Each Status collection is indexed by the region string, so azureRoot.Status and
                // all nine collections must be non-null and hold an entry for every returned
                // region name.
                rows.Add(new CollectionStatus()
                {
                    Region = region,
                    AzureVMs = azureRoot.Status.VirtualMachines[region],
                    AzureDisks = azureRoot.Status.Disks[region],
                    LoadBalancers = azureRoot.Status.LoadBalancers[region],
                    NetworkInterfaces = azureRoot.Status.NetworkInterfaces[region],
                    VirtualNetworks = azureRoot.Status.VirtualNetworks[region],
                    VmScaleSets = azureRoot.Status.VirtualMachineScaleSets[region],
                    AvailabilitySets = azureRoot.Status.AvailabilitySets[region],
                    StorageAccounts = azureRoot.Status.StorageAccounts[region],
                    Database = azureRoot.Status.Databases[region]
                });
            }

            return rows;
        }
    }
}
