/*
 * Message matches only a one-line input. Table takes text up to and including the second line that
 * starts with dashes: header, rule, rows and closing rule.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DdboostInformation
{
    public static class DdboostFileReplicationOptionShowPattern
    {
        public const string Message         = @"\A.+\Z";
        public const string Table           = @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}";
        public const string Header          = TablePattern.Header;
        public const string ColumnNames     = TablePattern.ColumnNames;
        public const string Body            = TablePattern.Body;
        public const string Row             = TablePattern.Row;
        public const string RowValues       = TablePattern.RowValues;
    }
}
