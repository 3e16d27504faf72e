/*
 * Splits the block into a configuration table and an interfaces table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation
{
    public class IfgroupShowConfig : Subsection
    {
        public DataTable ConfigTable { get; set; }
        public DataTable InterfacesTable { get; set; }
    }
}
