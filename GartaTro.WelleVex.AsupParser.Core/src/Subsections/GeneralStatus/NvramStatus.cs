/*
 * Holds the NVRAM battery table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class NvramStatus : Subsection
    {
        public DataTable NvramBatteries { get; set; }
    }
}
