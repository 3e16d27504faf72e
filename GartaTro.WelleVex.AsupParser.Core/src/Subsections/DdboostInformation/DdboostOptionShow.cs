/*
 * Holds the DDBOOST options as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation
{
    public class DdboostOptionShow : Subsection
    {
        public DataTable Table { get; set; }
    }
}
