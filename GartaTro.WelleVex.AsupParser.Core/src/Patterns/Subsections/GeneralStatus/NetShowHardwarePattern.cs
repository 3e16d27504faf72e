/*
 * Uses the shared table pieces, except that RowValues matches the gaps of two or more whitespace
 * characters between cells rather than the cells themselves.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class NetShowHardwarePattern
    {
        public const string Header      = TablePattern.Header;
        public const string ColumnNames = TablePattern.ColumnNames;
        public const string Body        = TablePattern.Body;
        public const string Row         = TablePattern.Row;
        public const string RowValues   = @"\s{2,}";
    }
}
