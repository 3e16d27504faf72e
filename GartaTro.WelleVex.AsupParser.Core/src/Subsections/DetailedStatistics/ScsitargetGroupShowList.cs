/*
 * Holds the SCSITARGET group list as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class ScsitargetGroupShowList : Subsection
    {
        public DataTable Table { get; set; }
    }
}
