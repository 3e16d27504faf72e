/*
 * Flattens the add-ons of all EKS clusters into EksAddon rows, skipping unnamed add-ons and
 * reducing each add-on's issue list to a single Health text, then sorts the rows by add-on name.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EksAddonsDataSource : ISheetDataSource<EksAddon>
    {
        public IList<EksAddon> GetRows(AwsRoot awsRoot)
        {
            var addons = new List<EksAddon>();

            IEnumerable<GartaTro.Aws.Common.Models.Eks.EksAddon> eksAddons = awsRoot?.Resources?.Eks?.Clusters?.SelectMany(c => c.Addons);
            if (eksAddons != null)
            {
                foreach (var addon in eksAddons)
                {
                    if (string.IsNullOrWhiteSpace(addon.AddonName))
                    {
                        continue;
                    }
                    var issues = addon.Issues?.Select(a => a.Code);
                    // The issue codes are joined with single spaces, so two issues with codes A
                    // and B give "A B". A null issue list or an empty one gives an empty string,
                    // which means no issues were reported.
                    var health = issues == null ? string.Empty : string.Join(" ", issues);

                    addons.Add(new EksAddon
                    {
                        AddonArn = addon.AddonArn,
                        AddonName = addon.AddonName,
                        ClusterName = addon.ClusterName,
                        Status = addon.Status,
                        Version = addon.Version,
                        Health = health
                    });
                }
            }

            return addons.OrderBy(a => a.AddonName).ToList();
        }
    }
}
