/*
 * Reads the daily consumption table, whose header sits on the line after the first dashed rule.
 * Column names and row values are single whitespace-free tokens, and the body ends at the first
 * blank line.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.AdditionalInformation
{
    public static class DailyConsumptionPattern
    {
        public const string Message        = @"calling .*";
        public const string Header         = @"-{2,}.*\n(.*)";
        public const string ColumnNames    = @"[\w*(\#]+";
        public const string Body           = @"(?ms)-{2,}\n.+-{2,}$\n(.*?)\n\n";
        public const string Row            = TablePattern.Row;
        public const string RowValues      = @"([^\s]+)";
    }
}
