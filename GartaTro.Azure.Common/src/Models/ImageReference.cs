/*
 * Marketplace image parts; publisher, offer, SKU and version joined with colons form the usual
 * image URN.
 */
namespace GartaTro.Azure.Common.Models
{
    public class ImageReference
    {
        public string Publisher { get; set; }
        public string Offer { get; set; }
        public string Sku { get; set; }
        public string Version { get; set; }
        public string ExactVersion { get; set; }
    }
}
