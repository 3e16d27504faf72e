/*
 * Holds the cloud tier usage as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage
{
    public class CloudTier : Subsection
    {
        public DataTable Table { get; set; }
    }
}
