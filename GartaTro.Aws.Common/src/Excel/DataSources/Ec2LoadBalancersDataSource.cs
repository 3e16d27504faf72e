/*
 * Produces one spreadsheet row for each pairing of a load balancer with an instance it lists,
 * covering both V1 and V2 load balancers. GetRows fills a shared list with V1 rows first and V2
 * rows second, then sorts everything by instance name. Since OrderBy is stable, rows with the same
 * name keep V1 before V2. An instance behind several load balancers appears once per balancer.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class Ec2LoadBalancersDataSource : ISheetDataSource<Ec2LoadBalancer>
    {
        public IList<Ec2LoadBalancer> GetRows(AwsRoot awsRoot)
        {
            var ec2LoadBalancers = new List<Ec2LoadBalancer>();

            AddV1LoadBalancers(ec2LoadBalancers, awsRoot);

            AddV2LoadBalancers(ec2LoadBalancers, awsRoot);

            return ec2LoadBalancers
                    .OrderBy(i => i.Name)
                    .ToList();
        }

        private void AddV1LoadBalancers(List<Ec2LoadBalancer> ec2LoadBalancers, AwsRoot awsRoot)
        {
            foreach (LoadBalancersV1 loadBalancersV1 in awsRoot.Resources.Ec2.LoadBalancersV1)
            {
                foreach (var instanceId in loadBalancersV1.InstanceIds)
                {
                    // Instance ids are matched by a linear search of all collected instances; an
                    // id with no matching instance produces no row.
                    Instance ec2Instance = awsRoot.Resources.Ec2.Instances.FirstOrDefault(x => x.InstanceId == instanceId);
                    // V1 rows also require a non-blank instance name; the V2 path below checks
                    // only that the instance exists.
                    if (ec2Instance != null && !string.IsNullOrWhiteSpace(ec2Instance.Name))
                    {
                        // V1 load balancers supply only a name and region here, so the ARN, type
                        // and target group columns are set to empty strings rather than left null.
                        var ec2LoadBalancer = new Ec2LoadBalancer()
                        {
                            Name = ec2Instance.Name,
                            InstanceId = ec2Instance.InstanceId,
                            Region = ec2Instance.Region,
                            State = ec2Instance.State,
                            Type = ec2Instance.InstanceType.Name,
                            LoadBalancerVersion = "V1",
                            LoadBalancerName = loadBalancersV1.Name,
                            LoadBalancerArn = string.Empty,
                            LoadBalancerType = string.Empty,
                            LoadBalancertRegion = loadBalancersV1.Region,
                            LoadBalancerGroupNames = string.Empty,
                        };

                        ec2LoadBalancers.Add(ec2LoadBalancer);
                    }
                }
            }
        }

        private void AddV2LoadBalancers(List<Ec2LoadBalancer> ec2LoadBalancers, AwsRoot awsRoot)
        {
            foreach (LoadBalancersV2 loadBalancersV2 in awsRoot.Resources.Ec2.LoadBalancersV2)
            {
                foreach (var instanceId in loadBalancersV2.InstanceIds)
                {
                    Instance ec2Instance = awsRoot.Resources.Ec2.Instances.FirstOrDefault(x => x.InstanceId == instanceId);
                    if (ec2Instance != null)
                    {
                        // Target group names are joined with ", ", e.g. ["web", "api"] becomes
                        // "web, api", and an empty list becomes an empty string.
                        var ec2LoadBalancer = new Ec2LoadBalancer()
                        {
                            Name = ec2Instance.Name,
                            InstanceId = ec2Instance.InstanceId,
                            Region = ec2Instance.Region,
                            State = ec2Instance.State,
                            Type = ec2Instance.InstanceType.Name,
                            LoadBalancerVersion = "V2",
                            LoadBalancerName = loadBalancersV2.Name,
                            LoadBalancerArn = loadBalancersV2.Arn,
                            LoadBalancerType = loadBalancersV2.Type,
                            LoadBalancertRegion = loadBalancersV2.Region,
                            LoadBalancerGroupNames = string.Join(", ", loadBalancersV2.TargetGroupNames),
                        };

                        ec2LoadBalancers.Add(ec2LoadBalancer);
                    }
                }
            }
        }
    }
}
