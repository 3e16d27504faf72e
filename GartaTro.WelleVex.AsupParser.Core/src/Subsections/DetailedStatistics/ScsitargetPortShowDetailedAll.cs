/*
 * Keeps one dictionary of properties per entry in a list.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics
{
    public class ScsitargetPortShowDetailedAll : Subsection
    {
        public List<Dictionary<string, string>> Properties { get; set; }
    }
}
