/*
 * Holds one capacity provider strategy entry: the provider's name and its base and weight
 * integers.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.Ecs
{
    public class EcsServiceCapacityProviderStrategyItem
    {
        public int Base { get; set; }

        public string CapacityProvider { get; set; }

        public int Weight { get; set; }
    }
}
