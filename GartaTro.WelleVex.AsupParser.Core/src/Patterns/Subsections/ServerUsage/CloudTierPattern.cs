/*
 * RowValues leaves out asterisks and keeps two single-spaced words together, so "12.5*" gives
 * "12.5". Otherwise the shared table pieces apply.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.ServerUsage
{
    public static class CloudTierPattern
    {
        public const string Header      = TablePattern.Header;
        public const string ColumnNames = TablePattern.ColumnNames;
        public const string Body        = TablePattern.Body;
        public const string Row         = TablePattern.Row;
        public const string RowValues   = @"((?:\S+\s?)?[^\s\*]+)";
    }
}
