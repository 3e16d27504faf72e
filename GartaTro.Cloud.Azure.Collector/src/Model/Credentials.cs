namespace GartaTro.Cloud.Azure.Collector.Model
{
    /// <summary>
    /// Service principal (app registration) and the subscription to read.
    /// </summary>
    public class Credentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
        public string SubscriptionId { get; set; }
    }
}
