/*
 * Holds one pattern per command block. Most of them require a dash underline whose count equals
 * the title length, for example 17 dashes under "File Distribution" and 33 under "SCSITARGET Port
 * Show Detailed All". Renaming a title therefore means changing the dash count too.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class DetailedStatisticsPattern
    {
        /// <summary>
        /// The body ends at the first run of three newlines.
        /// </summary>
        public const string FileDistribution = @"(?ms)(File Distribution)\n-{17}\n(.*?)\n{3}";
        /// <summary>
        /// Group 2 keeps the terminating blank line.
        /// </summary>
        public const string FilesystemCleaningConfiguration = @"(?s)(Filesystem\sCleaning\sConfiguration)(?:.+?\n)(.+?\n\n)";
        /// <summary>
        /// The greedy body extends to the last "SCSITARGET Transport Options" heading in the input.
        /// </summary>
        public const string ScsitargetPortShowDetailedAll = @"(?s)(SCSITARGET Port Show Detailed All)\n-{33}\n(.*)(?:SCSITARGET Transport Options)";
        public const string ScsitargetPortShowDetailedStats = @"(?s)(SCSITARGET Port Show Detailed-stats)\n-{35}\n(.*?\n{2})";
        public const string ScsitargetGroupShowList = @"(?s)(SCSITARGET Group Show List)\n-{26}\n(.*?\n{2})";
        /// <summary>
        /// The first line after the underline is skipped, and group 2 starts on the line after it.
        /// </summary>
        public const string VtlPoolSummary = @"(?ms)(VTL Pool Summary)\n-{16}\n(?:.+?)\n(.*?)\n{2}";
        public const string VtlConfiguration = @"(?ms)(VTL Configuration)\n-{17}\n(.*?)\n{3}";
        /// <summary>
        /// Needs a line of exactly 24 dashes; the body ends at the first blank line.
        /// </summary>
        public const string VtlGroupsConfiguration = @"(?ms)(VTL Groups Configuration)\n-{24}\n(.+?)\n{2}";
    }
}
