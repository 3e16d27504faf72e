/*
 * Answers the WelleVex check by passing a fixed toggle key to AppRunner.
 */
namespace SeltaRio
{
    public static class DataProtectionFeatureToggleHelper
    {
        public static bool IsWelleVexEnabled()
        {
            return AppRunner.IsFeatureToggleEnabled("01-20_LO5159_WELLEVEX");
        }
    }
}
