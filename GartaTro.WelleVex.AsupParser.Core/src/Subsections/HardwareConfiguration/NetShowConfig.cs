/*
 * Holds the network configuration as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration
{
    public class NetShowConfig : Subsection
    {
        public DataTable Table { get; set; }
    }
}
