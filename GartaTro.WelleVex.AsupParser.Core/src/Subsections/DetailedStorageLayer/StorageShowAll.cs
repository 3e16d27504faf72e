/*
 * Holds six tables: one per storage tier, plus addable disks and shelf capacity license. Any of
 * them may be null.
 */
using System.Data;

namespace GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStorageLayer
{
    public class StorageShowAll : Subsection
    {
        public DataTable ActiveTierDetails { get; set; }
        public DataTable ArchiveTierDetails { get; set; }
        public DataTable CacheTierDetails { get; set; }
        public DataTable CloudTierDetails { get; set; }
        public DataTable StorageAddableDisks { get; set; }
        public DataTable ShelfCapacityLicense { get; set; }
    }
}
