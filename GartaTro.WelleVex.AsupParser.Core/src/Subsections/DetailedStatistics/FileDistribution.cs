/*
 * Holds age and size tables for the total and for the active tier. The cloud tier has age and size
 * maps instead, each holding one table per string key, so there can be several cloud tables.
 */
using System.Collections.Generic;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class FileDistribution : Subsection
    {
        public DataTable TotalAge { get; set; }
        public DataTable TotalSize { get; set; }
        public DataTable ActiveTierAge { get; set; }
        public DataTable ActiveTierSize { get; set; }
        public Dictionary<string, DataTable> CloudTierAge { get; set; }
        public Dictionary<string, DataTable> CloudTierSize { get; set; }
    }
}
