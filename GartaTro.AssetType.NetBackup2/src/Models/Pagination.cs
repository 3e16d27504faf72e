/*
 * Carries the count that Paginate treats as the total number of items.
 */
namespace GartaTro.AssetType.NetBackup2.Models
{
    internal class Pagination
    {
        public uint Count { get; set; }
    }
}
