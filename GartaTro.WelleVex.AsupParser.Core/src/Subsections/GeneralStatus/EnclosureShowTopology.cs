/*
 * Holds the enclosure topology as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class EnclosureShowTopology : Subsection
    {
        public DataTable Table { get; set; }
    }
}
