/*
 * Lists Azure region names from the fluent management library's Region values, lowercased, without
 * those starting with "government", and sorted.
 */
using GartaTro.Azure.Common.Excel.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Azure.Common.Excel.Helpers
{
    public class AzureRegionManager : IAzureRegionManager
    {
        public List<string> GetRegionList()
        {
            // These lowercase names are the keys CollectionStatusDataSource uses to index the
            // status collections.
            return Microsoft.Azure.Management.ResourceManager.Fluent.Core.Region.Values.
                Select(r => r.ToString().ToLowerInvariant()).
                Where(r => !r.StartsWith("government", System.StringComparison.InvariantCultureIgnoreCase)).
                OrderBy(r => r).
                ToList();
        }
    }
}
