/*
 * Top-level ECS holder. All three lists start empty rather than null, so callers can add to them
 * without a null check.
 */
using System.Collections.Generic;

namespace GartaTro.Aws.Common.Models.Ecs
{
    public class Ecs
    {
        public List<EcsCluster> Clusters { get; set; } = new List<EcsCluster>();
        public List<EcsTaskDefinition> TaskDefinitions { get; set; } = new List<EcsTaskDefinition>();
        public List<EcsCapacityProvider> CapacityProviders { get; set; } = new List<EcsCapacityProvider>();
    }
}
