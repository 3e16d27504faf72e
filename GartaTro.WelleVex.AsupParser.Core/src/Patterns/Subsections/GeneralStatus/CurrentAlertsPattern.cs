/*
 * Message catches the no-alerts line or a four-asterisk notice. The table uses the shared pieces,
 * except that cells end at two or more whitespace characters, which keeps single spaces inside
 * alert text.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class CurrentAlertsPattern
    {
        public const string Message     = @"No\sactive\salerts.|\*{4}.*";
        public const string Header      = TablePattern.Header;
        public const string ColumnNames = TablePattern.ColumnNames;
        public const string Body        = TablePattern.Body;
        public const string Row         = TablePattern.Row;
        public const string RowValues   = @"(.+?)\s{2,}";
    }
}
