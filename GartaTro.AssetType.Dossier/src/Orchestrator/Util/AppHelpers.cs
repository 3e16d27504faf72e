/*
 * Shared constants, here only MaxPathsAllowed, set to 20.
 */
namespace GartaTro.AssetType.Dossier.Orchestrator.Util
{
    public static class AppHelpers
    {
        public const int MaxPathsAllowed = 20;
    }
}
