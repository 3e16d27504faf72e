/*
 * Holds the current alerts as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class CurrentAlerts : Subsection
    {
        public DataTable Table { get; set; }
    }
}
