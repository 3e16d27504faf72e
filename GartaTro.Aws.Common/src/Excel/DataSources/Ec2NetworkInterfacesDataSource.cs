/*
 * Lists one spreadsheet row per named EC2 instance, with its placement and the addressing of its
 * first network interface.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using AwsInstance = GartaTro.Aws.Common.Models.Instance;

namespace GartaTro.Aws.Common.Excel.DataSources
{
    public class Ec2NetworkInterfacesDataSource : ISheetDataSource<Ec2NetworkInterface>
    {
        public IList<Ec2NetworkInterface> GetRows(AwsRoot awsRoot)
        {
            var instances = new List<Ec2NetworkInterface>();
            // Sorting is applied to the input before filtering, so the returned rows are already
            // in instance-name order and need no sort at the end.
            foreach (AwsInstance item in awsRoot.Resources.Ec2.Instances.OrderBy(i => i.Name))
            {
                if (!string.IsNullOrWhiteSpace(item.Name))
                {
                    // Only the first network interface is read. An instance with none gets null
                    // VPC, subnet, DNS and IP fields through ?., and any further interfaces are
                    // not shown.
                    var instanceRow = new Ec2NetworkInterface
                    {
                        Name = item.Name,
                        InstanceId = item.InstanceId,
                        State = item.State,
                        Type = item.InstanceType.Name,
                        Region = item.Region,
                        AvailabilityZone = item.AvailabilityZone,
                        VpcId = item.NetworkInterfaces.FirstOrDefault()?.VpcId,
                        SubnetId = item.NetworkInterfaces.FirstOrDefault()?.SubnetId,
                        PublicDns = item.NetworkInterfaces.FirstOrDefault()?.PublicDns,
                        PrivateDns = item.NetworkInterfaces.FirstOrDefault()?.PrivateDns,
                        PublicIp = item.NetworkInterfaces.FirstOrDefault()?.PublicIp,
                        PrivateIp = item.NetworkInterfaces.FirstOrDefault()?.PrivateIp,
                    };

                    instances.Add(instanceRow);
                }
            }

            return instances;
        }
    }
}
