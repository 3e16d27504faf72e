/*
 * Holds the route tables as a single DataTable.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedNetworkLayer
{
    public class NetRouteShowTables : Subsection
    {
        public DataTable Table { get; set; }
    }
}
