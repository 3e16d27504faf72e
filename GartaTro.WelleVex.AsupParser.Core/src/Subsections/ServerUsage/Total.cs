/*
 * Holds the total usage as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage
{
    public class Total : Subsection
    {
        public DataTable Table { get; set; }
    }
}
