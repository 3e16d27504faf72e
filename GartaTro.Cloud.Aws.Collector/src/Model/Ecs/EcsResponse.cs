/*
 * Gathers ECS clusters, task definitions and capacity providers into one response for
 * AwsResourceGroup.Ecs. The class is marked to be left out of code coverage.
 */
using GartaTro.Cloud.Aws.Collector.Collectors;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    [ExcludeFromCodeCoverage]
    public class EcsResponse : CollectorResponseBase
    {
        /// <summary>
        /// This is a constant zero, so the number of clusters, task definitions or capacity
        /// providers does not change the reported total.
        /// </summary>
        public override int TotalItems => 0;

        public List<EcsCluster> Clusters
        {
            get;
        } = new List<EcsCluster>();

        public List<EcsTaskDefinition> TaskDefinitions
        {
            get;
        } = new List<EcsTaskDefinition>();

        public List<EcsCapacityProvider> CapacityProviders
        {
            get;
        } = new List<EcsCapacityProvider>();

        public EcsResponse(ResourceGroupStatus status)
            : base(AwsResourceGroup.Ecs, status)
        {
        }
    }
}
