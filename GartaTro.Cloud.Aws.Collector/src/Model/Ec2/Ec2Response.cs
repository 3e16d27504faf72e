/*
 * Gathers every EC2-side result into one response: instances, orphaned volumes and snapshots, auto
 * scaling groups, both kinds of load balancer and volume snapshots. Each list has no setter and
 * starts out empty.
 */
using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System.Collections.Generic;
namespace GartaTro.Cloud.Aws.Collector.Model.Ec2
{
    public class Ec2Response : CollectorResponseBase
    {
        /// <summary>
        /// Only three of the lists count toward this total. For example, 3 instances, 2 orphaned
        /// volumes and 1 orphaned snapshot give 6, whatever the auto scaling group, load balancer
        /// and volume snapshot lists hold.
        /// </summary>
        public override int TotalItems => Instances.Count + OrphanedEbsVolumes.Count + OrphanedSnapshots.Count;

        public List<Ec2Instance> Instances
        {
            get;
        } = new List<Ec2Instance>();

        public List<EbsVolume> OrphanedEbsVolumes
        {
            get;
        } = new List<EbsVolume>();

        public List<EbsSnapshot> OrphanedSnapshots
        {
            get;
        } = new List<EbsSnapshot>();

        public List<AutoScalingGroup> AutoScalingGroups
        {
            get;
        } = new List<AutoScalingGroup>();

        public List<LoadBalancerV1> LoadBalancersV1
        {
            get;
        } = new List<LoadBalancerV1>();

        public List<LoadBalancerV2> LoadBalancersV2
        {
            get;
        } = new List<LoadBalancerV2>();

        public List<Ec2VolumeSnapshot> Ec2VolumeSnapshots
        {
            get;
        } = new List<Ec2VolumeSnapshot>();

        /// <summary>
        /// This ties the response to AwsResourceGroup.Ec2 and passes the supplied status on to the
        /// base class.
        /// </summary>
        public Ec2Response(ResourceGroupStatus status)
            : base(AwsResourceGroup.Ec2, status)
        {
        }
    }
}
