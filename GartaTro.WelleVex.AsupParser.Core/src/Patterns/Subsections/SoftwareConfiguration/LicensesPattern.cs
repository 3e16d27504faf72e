/*
 * Reads the licenses section. Message catches the no-licenses notice, CapacityLicenses and
 * FeatureLicenses cut out their tables, and the shared table pieces parse them, with cells that
 * may hold several single-spaced words.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.SoftwareConfiguration
{
    public static class LicensesPattern
    {
        public const string Message                         = @"(No licenses .+)";
        /// <summary>
        /// Greedy, so the capture runs to the last newline followed by whitespace.
        /// </summary>
        public const string CapacityLicenses                = @"(?s)(Capacity licenses):\n(.*)\n\s";
        public const string FeatureLicenses                 = @"(?s)(Feature licenses):\n(.*)\n";
        public const string LicensedActiveTierCapacity      = @"Licensed Active Tier capacity:\s*(.*)";
        public const string Header                          = TablePattern.Header;
        public const string ColumnNames                     = TablePattern.ColumnNames;
        public const string Body                            = TablePattern.Body;
        public const string Row                             = TablePattern.Row;
        public const string RowValues                       = TablePattern.RowValuesWithMultipleSpaces;
    }
}
