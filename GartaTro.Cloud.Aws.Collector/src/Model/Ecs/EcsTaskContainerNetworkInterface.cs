/*
 * Holds the attachment id and the IPv6 and IPv4 addresses of one task container's network
 * interface.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsTaskContainerNetworkInterface
    {
        public string AttachmentId { get; set; }

        public string Ipv6Address { get; set; }

        public string PriviateIpv4Address { get; set; }
    }
}
