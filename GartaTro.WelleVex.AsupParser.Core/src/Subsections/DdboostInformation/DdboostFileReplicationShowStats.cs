/*
 * Holds two message strings, a single image-transfer table, and data-transfer history tables keyed
 * by name.
 */
using System.Collections.Generic;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation
{
    public class DdboostFileReplicationShowStats : Subsection
    {
        public string FileSystemMessage { get; set; }
        public string ImageTransferHistoryMessage { get; set; }
        public Dictionary<string, DataTable> DataTransferHistoryTables { get; set; }
        public DataTable ImageTransferHistoryTable { get; set; }
    }
}
