/*
 * Holds the BoostFS storage units as a single table.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation
{
    public class DdboostStorageUnitShowTypeBoostFs : Subsection
    {
        public DataTable Table { get; set; }
    }
}
