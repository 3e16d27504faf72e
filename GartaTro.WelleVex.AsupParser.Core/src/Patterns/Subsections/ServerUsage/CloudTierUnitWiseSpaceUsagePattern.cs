/*
 * Parses the unit-wise usage table with the shared pieces: the first line is the header, the body
 * lies between dashed rules, and cells hold at most two single-spaced words.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.ServerUsage
{
    public static class CloudTierUnitWiseSpaceUsagePattern
    {
        public const string Header      = TablePattern.Header;
        public const string ColumnNames = TablePattern.ColumnNames;
        public const string Body        = TablePattern.Body;
        public const string Row         = TablePattern.Row;
        public const string RowValues   = TablePattern.RowValues;
    }
}
