/*
 * Separates the compression data into an active tier table and a cloud tier table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedFilesystemLayer
{

    public class MtreeShowCompression : Subsection
    {
        public DataTable ActiveTierTable { get; set; }
        public DataTable CloudTierTable { get; set; }
    }
}
