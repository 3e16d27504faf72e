/*
 * Names the two gather types, matching the ones registered in the adaptor's attribute.
 */
namespace GartaTro.AssetType.GenAI.Config
{
    public static class GenAIGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
