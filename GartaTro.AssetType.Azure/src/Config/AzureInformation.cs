/*
 * Plain settings object carrying a host name and a user name.
 */
namespace GartaTro.AssetType.Azure.Config
{
    public class AzureInformation
    {
        public string Host { get; set; }

        public string User { get; set; }
    }
}
