/*
 * Top-level shape that pairs per-category collection status with the collected resources.
 */
namespace GartaTro.Azure.Common.Models
{
    public class AzureRoot
    {
        public Status Status { get; set; }

        public Resources Resources { get; set; }
    }
}
