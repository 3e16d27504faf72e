/*
 * Holds the network hardware as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class NetShowHardware : Subsection
    {
        public DataTable Table { get; set; }
    }
}
