/*
 * Holds the two gather-type names as compile-time string constants.
 */
namespace GartaTro.AssetType.Compellent.Config
{
    public static class CompellentGatherType
    {
        public const string Config = "config";
        public const string ScConfig = "scConfig";
    }
}
