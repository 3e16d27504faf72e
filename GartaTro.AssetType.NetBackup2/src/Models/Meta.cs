/*
 * Holds the pagination block of a paged list response's meta section.
 */
namespace GartaTro.AssetType.NetBackup2.Models
{
    internal class Meta
    {
        public Pagination Pagination { get; set; }
    }
}
