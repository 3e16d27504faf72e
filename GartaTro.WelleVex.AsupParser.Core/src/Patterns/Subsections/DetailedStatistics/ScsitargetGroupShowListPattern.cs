/*
 * Message matches only when the input is one line, or two lines and a newline, so an input of
 * header, rule and rows does not match it.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class ScsitargetGroupShowListPattern
    {
        public const string Message         = @"\A.*(?:\n.*\n)?\Z";
        public const string Header          = TablePattern.Header;
        public const string ColumnNames     = TablePattern.ColumnNames;
        public const string Body            = TablePattern.Body;
        public const string Row             = TablePattern.Row;
        public const string RowValues       = TablePattern.RowValues;
    }
}
