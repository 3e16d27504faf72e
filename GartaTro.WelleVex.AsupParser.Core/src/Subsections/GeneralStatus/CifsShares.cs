/*
 * Maps each share name to an ordered list of key/value pairs that may repeat.
 */
using System.Collections.Generic;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class CifsShares : Subsection
    {
        public Dictionary<string, List<KeyValuePair<string, string>>> Shares { get; set; }
    }
}
