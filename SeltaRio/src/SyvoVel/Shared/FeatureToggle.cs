/*
 * Feature-toggle names kept as const strings. Callers compile the values in, so changing one needs
 * a rebuild of those callers.
 */
namespace SeltaRio.SyvoVel.Shared
{
    public static class FeatureToggle
    {
        public const string SyvoVelMigrationPhase1 = "09-2023_48783_OP_CPP_MIGRATION_PH1";

        public const string SyvoVelMigrationPhase2 = "02-2026_18263_OP_CPP_MIGRATION_PH2";
    }
}
