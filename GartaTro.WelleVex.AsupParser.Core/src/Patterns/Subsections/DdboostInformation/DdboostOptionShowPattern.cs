/*
 * Parses the option table with the shared table pieces. Message matches only when the whole input
 * is a single line, optionally ending in a newline, which marks a notice instead of a table.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DdboostInformation
{
    public static class DdboostOptionShowPattern
    {
        public const string Message         = @"\A.+\Z";
        public const string Header          = TablePattern.Header;
        public const string ColumnNames     = TablePattern.ColumnNames;
        public const string Body            = TablePattern.Body;
        public const string Row             = TablePattern.Row;
        public const string RowValues       = TablePattern.RowValues;
    }
}
