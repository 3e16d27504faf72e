/*
 * Mixes two tables, the chassis subcomponents and the head unit disks, with two strings for the
 * DIMM size and the head unit model.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus
{
    public class EnclosureShowAll : Subsection
    {
        public DataTable ChassisSubcomponents { get; set; }
        public string MemoryDimmsSize { get; set; }
        public string HeadUnitModel { get; set; }
        public DataTable HeadUnitDisks { get; set; }
    }
}
