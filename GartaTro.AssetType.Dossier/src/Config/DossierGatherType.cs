/*
 * String constants naming two gather modes: config alone, or config with performance.
 */
namespace GartaTro.AssetType.Dossier.Config
{    
    public static class DossierGatherType
    {
        public const string Config = "config";
        public const string Performance = "configAndPerformance";
    }
}
