/*
 * Holds only the name of an auto scaling group linked to an EKS node group.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Eks
{
    public class EksAutoScalingGroup
    {
        public string Name { get; set; }
    }
}
