/*
 * GroupDevices yields each group name with its device table, which ends at a newline followed by a
 * whitespace character, such as a blank line.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class VtlGroupsConfigurationPattern
    {
        public const string GroupDevices    = @"(?ms)Group: (.+?)\n.*?Devices:(.+?\n\s\n?)";
        public const string Header          = TablePattern.Header;
        public const string ColumnNames     = @"[\w*(\#-]+\s?[\w%*)\#-.]+";
        public const string Body            = TablePattern.Body;
        public const string Row             = TablePattern.Row;
        /// <summary>
        /// Keeps up to three single-spaced words together.
        /// </summary>
        public const string RowValues       = @"([^\s]+(?:\s[^\s]+){0,2})";
    }
}
