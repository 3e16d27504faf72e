/*
 * Holds the system ports as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration
{
    public class SystemShowPorts : Subsection
    {
        public DataTable Table { get; set; }
    }
}
