/*
 * Keeps one dictionary of stats per entry in a list.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class ReplicationStatus : Subsection
    {
        public List<Dictionary<string, string>> Stats { get; set; }
    }
}
