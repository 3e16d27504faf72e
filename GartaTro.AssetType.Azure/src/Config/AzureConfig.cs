/*
 * Holds the service principal credentials and subscription used to sign in to Azure.
 */
namespace GartaTro.AssetType.Azure.Config
{
    public class AzureConfig
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string TenantId { get; set; }

        public string SubscriptionId { get; set; }
    }
}
