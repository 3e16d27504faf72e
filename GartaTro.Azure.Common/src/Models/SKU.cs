/*
 * Shared SKU shape; Capacity is nullable for SKUs that have none.
 */
namespace GartaTro.Azure.Common.Models
{
    public class SKU
    {
        public string Name { get; set; }
        public int? Capacity { get; set; }
        public string Tier { get; set; }
    }
}
