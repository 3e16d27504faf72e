/*
 * Holds the public and private DNS names and IP addresses of one network interface, along with the
 * subnet and VPC it sits in.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class Ec2NetworkInterface
    {
        public string PublicDns { get; set; }

        public string PublicIp { get; set; }

        public string PrivateDns { get; set; }

        public string PrivateIp { get; set; }

        public string SubnetId { get; set; }

        public string VpcId { get; set; }
    }
}
