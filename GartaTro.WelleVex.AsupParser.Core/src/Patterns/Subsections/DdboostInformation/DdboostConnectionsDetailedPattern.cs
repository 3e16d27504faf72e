/*
 * LicenseMessage matches only a one-line input. ClientsTableBody and ClientConnectionsTableBody
 * cut out the two tables, and the shared table pieces parse them, with cells that may hold several
 * single-spaced words.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DdboostInformation
{
    public static class DdboostConnectionsDetailedPattern
    {
        public const string LicenseMessage              = @"\A.+\Z";
        public const string ErrorMessage                = @"(\** getting.+)";
        public const string ClientsTableBody            = @"(?s)(?:Clients:\n)(.+?)\n{2}";
        /// <summary>
        /// Greedy, so the capture runs from Group-name to the last Total Connections, which is left
        /// out.
        /// </summary>
        public const string ClientConnectionsTableBody  = @"(?s)(Group-name.*)(?:Total\sConnections)";
        public const string Header                      = TablePattern.Header;
        public const string ColumnNames                 = TablePattern.ColumnNames;
        public const string Body                        = TablePattern.Body;
        public const string Row                         = TablePattern.Row;
        public const string RowValues                   = TablePattern.RowValuesWithMultipleSpaces;
    }
}
