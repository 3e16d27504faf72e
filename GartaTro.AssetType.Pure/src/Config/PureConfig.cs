using System.Security;
using GartaTro.Collector.Common.Helper;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Pure.Config
{
    /// <summary>
    /// Connection settings of a Pure array; the REST API is reached at https://{Host}/ (Host may
    /// carry ":port"). Legacy logs in with Username and Password; V2 signs a token with PrivateKey
    /// for the issuer (Username), ClientId and KeyId.
    /// </summary>
    public class PureConfig
    {
        public string Host { get; set; }
        public string Username { get; set; }
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString Password { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }
        public ProviderType ProviderType { get; set; }
        public string ClientId { get; set; }
        public string KeyId { get; set; }
        /// <summary>
        /// PEM text of the RSA private key whose public key is registered on the array.
        /// </summary>
        [JsonConverter(typeof(SecureStringConverter))]
        public SecureString PrivateKey { get; set; }
    }
}
