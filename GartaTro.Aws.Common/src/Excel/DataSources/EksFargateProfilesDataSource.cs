/*
 * Flattens the Fargate profiles of all EKS clusters into EksFargateProfile rows, copying their
 * identifying fields, and returns the rows ordered by profile name.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EksFargateProfilesDataSource : ISheetDataSource<EksFargateProfile>
    {
        public IList<EksFargateProfile> GetRows(AwsRoot awsRoot)
        {
            var profiles = new List<EksFargateProfile>();

            IEnumerable<GartaTro.Aws.Common.Models.Eks.EksFargateProfile> fargateProfiles = awsRoot?.Resources?.Eks?.Clusters?.SelectMany(c => c.FargateProfiles);
            if (fargateProfiles != null)
            {
                foreach (var profile in fargateProfiles)
                {
                    // Profiles with a blank cluster name are skipped.
                    if (string.IsNullOrWhiteSpace(profile.ClusterName))
                    {
                        continue;
                    }

                    profiles.Add(new EksFargateProfile
                    {
                        ClusterName = profile.ClusterName,
                        FargateProfileArn = profile.FargateProfileArn,
                        FargateProfileName = profile.FargateProfileName,
                        PodExecutionRoleArn = profile.PodExecutionRoleArn,
                        Status = profile.Status
                    });
                }
            }

            // Rows with equal profile names keep their source order, because OrderBy is stable.
            return profiles.OrderBy(p => p.FargateProfileName).ToList();
        }
    }
}
