/*
 * Holds the cloud unit list as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation
{
    public class CloudUnitList : Subsection
    {
        public DataTable Table { get; set; }
    }
}
