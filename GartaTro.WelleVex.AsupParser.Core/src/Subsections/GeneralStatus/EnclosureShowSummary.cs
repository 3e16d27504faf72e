/*
 * Holds the enclosure summary as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class EnclosureShowSummary : Subsection
    {
        public DataTable Table { get; set; }
    }
}
