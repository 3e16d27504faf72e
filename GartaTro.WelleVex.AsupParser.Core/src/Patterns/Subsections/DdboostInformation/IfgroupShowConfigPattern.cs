/*
 * Reads interface-group tables. TableMatches yields one table per match, each running through its
 * second dash-led line plus any trailing blank lines, so consecutive tables are found in turn.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DdboostInformation
{
    public static class IfgroupShowConfigPattern
    {
        public const string Message         = @"\A.+\Z";
        public const string TableMatches    = @"(?ms)((?:.+?(?:^-{2,}).+?$){2})\n*";
        /// <summary>
        /// Starts at the Group-name, Status, Interfaces header and lazily takes rows up to the next
        /// dash line.
        /// </summary>
        public const string InterfaceTable  = @"Group-name\s+Status\s+Interfaces\s*\n[- ][-\s]*\n(?:.*\n)*?[- ]+\s+-*";
        public const string Header          = TablePattern.Header;
        public const string ColumnNames     = TablePattern.ColumnNames;
        public const string Body            = TablePattern.Body;
        public const string Row             = TablePattern.Row;
        public const string RowValues       = TablePattern.RowValues;
    }
}
