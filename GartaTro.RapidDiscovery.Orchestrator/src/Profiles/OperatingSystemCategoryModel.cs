/*
 * Sorts a free-text operating system name into a broad localized category by case-insensitive
 * substring tests. The order of the tests decides ties.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Profiles
{
    /// <summary>
    ///     This class is a model for a operation system category
    /// </summary>
    public static class OperatingSystemCategoryModel
    {
        /// <summary>
        ///     Gets the operating system category.
        /// </summary>
        /// <param name="rootOperatingSystem">The root operating system.</param>
        /// <returns>
        ///     System category name.
        /// </returns>
        public static string GetOperatingSystemCategory(string rootOperatingSystem)
        {
            // Lowercasing here makes every Contains test below case-insensitive. A null input
            // stays null and is caught by the next check.
            string operatingSystem = rootOperatingSystem?.ToLowerInvariant();

            if (string.IsNullOrEmpty(operatingSystem))
            {
                return Language.RapidDiscoveryOrchestrator_OtherOs;
            }

            if (operatingSystem.Contains("linux"))
            {
                return Language.RapidDiscoveryOrchestrator_Linux;
            }

            if (operatingSystem.Contains("windows"))
            {
                return Language.RapidDiscoveryOrchestrator_Windows;
            }

            // ESXi and Photon are tested before vCenter, so a name containing both "vcenter" and
            // "photon" falls into VCenterOther.
            if (operatingSystem.Contains("esxi")
                || operatingSystem.Contains("photon"))
            {
                return Language.RapidDiscoveryOrchestrator_VCenterOther;
            }

            if (operatingSystem.Contains("vcenter"))
            {
                return Language.RapidDiscoveryOrchestrator_VCenter;
            }

            // Any name matching none of the keywords ends up in the same category as an empty
            // name.
            return Language.RapidDiscoveryOrchestrator_OtherOs;
        }
    }
}
