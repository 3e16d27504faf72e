/*
 * Holds the active tier usage as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage
{
    public class ActiveTier : Subsection
    {
        public DataTable Table { get; set; }
    }
}
