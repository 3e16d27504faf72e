/*
 * Splits the connections block into a clients table and a per-connection table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation
{
    public class DdboostConnectionsDetailed : Subsection
    {
        public DataTable ClientsTable { get; set; }
        public DataTable ClientConnectionsTable { get; set; }
    }
}
