/*
 * Separates the port statistics into a commands table and a failures table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class ScsitargetPortShowDetailedStats : Subsection
    {
        public DataTable CommandsTable { get; set; }
        public DataTable FailuresTable { get; set; }
    }
}
