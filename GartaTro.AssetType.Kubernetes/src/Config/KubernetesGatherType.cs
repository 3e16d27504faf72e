/*
 * String constants naming the gather kind; Performance holds the value configAndPerformance, not
 * performance.
 */
namespace GartaTro.AssetType.Kubernetes.Config
{
    public static class KubernetesGatherType
    {
        public const string Config = "config";

        public const string Performance = "configAndPerformance";
    }
}
