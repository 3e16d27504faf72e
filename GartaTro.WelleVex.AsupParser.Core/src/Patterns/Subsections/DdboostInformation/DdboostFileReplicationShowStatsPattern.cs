/*
 * Reads replication statistics: three message patterns catch notices, DataTransferHistoryTables
 * yields each quoted name with its table, and ImageTransferHistoryTable takes all text after its
 * title line.
 */
using GartaTro.WelleVex.AsupParser.Core.Patterns.Segments;

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DdboostInformation
{
    public static class DdboostFileReplicationShowStatsPattern
    {
        public const string FileSystemMessage               = @"\*{4}.+";
        public const string ImageTransferHistoryMessage     = @"No file.*|Traceback.*";
        public const string LicenseMessage                  = @"DD Boost is not.+";
        public const string DataTransferHistoryTables       = @"(?s)File-replication Data .+?: ""(.+?)""\n(.+?)\n{2}";
        public const string ImageTransferHistoryTable       = @"(?s)File-replication Image Transfer History for.+?\n(.+)";
        public const string Header                          = TablePattern.Header;
        public const string ColumnNames                     = TablePattern.ColumnNames;
        /// <summary>
        /// Unlike the shared Body, this one ends at whichever comes first, a closing rule or a
        /// blank line, and group 2 holds that terminator.
        /// </summary>
        public const string Body                            = @"(?ms)-{2,}$\n(.*?)(\n-{2,}|\n\n)";
        public const string Row                             = TablePattern.Row;
        public const string RowValues                       = TablePattern.RowValues;        
    }
}
