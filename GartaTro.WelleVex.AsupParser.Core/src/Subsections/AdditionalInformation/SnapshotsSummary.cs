/*
 * Holds the snapshots summary as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.AdditionalInformation
{
    public class SnapshotsSummary : Subsection
    {
        public DataTable Table { get; set; }
    }
}
