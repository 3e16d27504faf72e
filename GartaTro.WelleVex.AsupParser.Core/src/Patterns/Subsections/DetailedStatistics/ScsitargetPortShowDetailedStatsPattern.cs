/*
 * Table runs from System Address to the end of its second dash run that ends a line. Header takes
 * the first two lines as groups, and the rest come from the shared table pieces.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DetailedStatistics
{
    public static class ScsitargetPortShowDetailedStatsPattern
    {
        public const string Message     = @"\A.*(?:\n.*)?\Z";
        public const string Table       = @"(?s)System Address .*?(?:-{2,}(?:\n).*?){2}";        
        public const string Header      = @"(\A.*)\n(.*)";
        public const string ColumnNames = TablePattern.ColumnNames;
        public const string Body        = TablePattern.Body;
        public const string Row         = TablePattern.Row;
        public const string RowValues   = TablePattern.RowValues; 
    }
}
