/*
 * Holds three compression tables: active tier, cloud tier and currently used.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage
{
    public class FilesysCompression : Subsection
    {
        public DataTable ActiveTierTable { get; set; }
        public DataTable CloudTierTable { get; set; }
        public DataTable CurrentlyUsedTable { get; set; }
    }
}
