/*
 * Expands the selectors of every EKS Fargate profile into one row per label value. A selector with
 * no labels but a namespace still gets a single row. Each row repeats the profile's cluster, ARN,
 * name, role and status, which BuildFargateProfileSelector copies, so the sheet can be read
 * without joining to the profiles sheet. The rows are sorted by profile name, namespace and label.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EksFargateProfileSelectorsDataSource : ISheetDataSource<EksFargateProfileSelector>
    {
        public IList<EksFargateProfileSelector> GetRows(AwsRoot awsRoot)
        {
            var profileSelectors = new List<EksFargateProfileSelector>();

            IEnumerable<GartaTro.Aws.Common.Models.Eks.EksFargateProfile> fargateProfiles = awsRoot?.Resources?.Eks?.Clusters?.SelectMany(c => c.FargateProfiles);
            if (fargateProfiles != null)
            {
                foreach (GartaTro.Aws.Common.Models.Eks.EksFargateProfile profile in fargateProfiles)
                {
                    // Profiles with no selectors contribute nothing.
                    if (profile.Selectors == null || profile.Selectors.Count == 0)
                    {
                        continue;
                    }

                    foreach (GartaTro.Aws.Common.Models.Eks.EksFargateProfileSelector selector in profile.Selectors)
                    {
                        string selectorNameSpace = selector.NameSpace;

                        // Only label values are kept; label keys are dropped. Example: namespace
                        // "default" with labels app=web and tier=api gives two rows, labelled
                        // "web" and "api".
                        if (selector.Labels != null && selector.Labels.Any())
                        {
                            profileSelectors.AddRange(
                                selector.Labels.Select(lbl => BuildFargateProfileSelector(profile, selectorNameSpace, lbl.Value))
                            );
                            // The continue stops a labelled selector from also getting the
                            // namespace-only row below.
                            continue;
                        }

                        // A selector with neither labels nor a namespace produces no row.
                        if (!string.IsNullOrEmpty(selectorNameSpace))
                        {
                            profileSelectors.Add(BuildFargateProfileSelector(profile, selectorNameSpace, ""));
                        }
                    }
                }
            }

            return profileSelectors
                .OrderBy(p => p.FargateProfileName)
                .ThenBy(p => p.SelectorNameSpace)
                .ThenBy(p => p.Label)
                .ToList();
        }

        private EksFargateProfileSelector BuildFargateProfileSelector(GartaTro.Aws.Common.Models.Eks.EksFargateProfile profile, string nameSpace, string label)
        {
            return new EksFargateProfileSelector
            {
                ClusterName = profile.ClusterName,
                FargateProfileArn = profile.FargateProfileArn,
                FargateProfileName = profile.FargateProfileName,
                PodExecutionRoleArn = profile.PodExecutionRoleArn,
                Status = profile.Status,
                SelectorNameSpace = nameSpace,
                Label = label
            };
        }
    }
}
