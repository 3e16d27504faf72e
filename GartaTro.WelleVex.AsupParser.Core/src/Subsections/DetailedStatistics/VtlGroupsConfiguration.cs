/*
 * Maps each group, keyed by name, to its own table.
 */
using System.Collections.Generic;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class VtlGroupsConfiguration : Subsection
    {
        public Dictionary<string, DataTable> Groups { get; set; }
    }
}
