namespace GartaTro.AssetType.AWS.Config
{
    /// <summary>
    /// Access key pair the adaptor validates and collects with.
    /// </summary>
    public class AWSConfig
    {
        public string AccessKey { get; set; }

        public string AccessKeySecret { get; set; }
    }
}
