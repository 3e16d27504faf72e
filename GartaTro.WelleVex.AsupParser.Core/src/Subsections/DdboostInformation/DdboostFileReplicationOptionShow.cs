/*
 * Holds the file-replication options as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation
{
    public class DdboostFileReplicationOptionShow : Subsection
    {
        public DataTable Table { get; set; }
    }
}
