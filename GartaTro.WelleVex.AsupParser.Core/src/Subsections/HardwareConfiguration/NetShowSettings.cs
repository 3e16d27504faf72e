/*
 * Holds the network settings as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration
{
    public class NetShowSettings : Subsection
    {
        public DataTable Table { get; set; }
    }
}
