/*
 * Holds one usage table per cloud unit, keyed by string.
 */
using System.Collections.Generic;
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.ServerUsage
{
    public class CloudTierUnitWiseSpaceUsage : Subsection
    {
        public Dictionary<string, DataTable> Tables { get; set; }
    }
}
