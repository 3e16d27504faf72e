/*
 * Holds the VTL configuration as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class VtlConfiguration : Subsection
    {
        public DataTable Table { get; set; }
    }
}
