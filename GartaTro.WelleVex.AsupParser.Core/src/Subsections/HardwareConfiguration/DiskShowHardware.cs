/*
 * Holds the disk hardware as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration
{
    public class DiskShowHardware : Subsection
    {
        public DataTable Table { get; set; }
    }
}
