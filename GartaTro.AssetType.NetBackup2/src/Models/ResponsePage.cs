/*
 * Top level of a paged response, deserialized only to reach meta.pagination.count.
 */
namespace GartaTro.AssetType.NetBackup2.Models
{
    internal class ResponsePage
    {
        public Meta Meta { get; set; }
    }
}
