/*
 * Names the single gather type that the adaptor's schema also lists.
 */
namespace GartaTro.AssetType.WelleVex.Config
{
    public static class WelleVexGatherType
    {
        public const string Config = "config";
    }
}
