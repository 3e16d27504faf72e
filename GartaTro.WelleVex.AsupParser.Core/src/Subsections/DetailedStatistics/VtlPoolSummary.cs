/*
 * Holds the VTL pool summary as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class VtlPoolSummary : Subsection
    {
        public DataTable Table { get; set; }
    }
}
