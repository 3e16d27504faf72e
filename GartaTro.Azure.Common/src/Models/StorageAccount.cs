/*
 * Storage account with only top-level fields, so no JsonProperty names are needed.
 */
namespace GartaTro.Azure.Common.Models 
{
    public class StorageAccount {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Kind { get; set; }
        public SKU Sku { get; set; }
    }
}
