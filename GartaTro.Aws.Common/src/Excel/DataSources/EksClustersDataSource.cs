/*
 * Maps each named EKS cluster into an EksCluster row, turning the endpoint access flags into text
 * with ToString, and returns the rows ordered by cluster name.
 */
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class EksClustersDataSource : ISheetDataSource<EksCluster>
    {
        public IList<EksCluster> GetRows(AwsRoot awsRoot)
        {
            var clusters = new List<EksCluster>();

            // Any missing level from awsRoot down to Clusters skips the loop, so the method
            // returns an empty list instead of failing.
            if (awsRoot?.Resources?.Eks?.Clusters != null)
            {
                foreach (var cluster in awsRoot.Resources.Eks.Clusters)
                {
                    // Clusters with a blank name produce no row.
                    if (string.IsNullOrWhiteSpace(cluster.ClusterName))
                    {
                        continue;
                    }

                    clusters.Add(new EksCluster
                    {
                        ClusterArn = cluster.ClusterArn,
                        ClusterName = cluster.ClusterName,
                        EndpointPrivateAccess = cluster.EndpointPrivateAccess.ToString(),
                        EndpointPublicAccess = cluster.EndpointPublicAccess.ToString(),
                        PlatformVersion = cluster.PlatformVersion,
                        RoleArn = cluster.RoleArn,
                        ServiceIpCidr = cluster.ServiceIpCidr,
                        Status = cluster.Status,
                        VcpId = cluster.VcpId,
                        Version = cluster.Version
                    });
                }
            }
            return clusters.OrderBy(c => c.ClusterName).ToList();
        }
    }
}
