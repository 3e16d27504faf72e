/*
 * Holds the login fields that CredentialManager checks; because PrismElementIp is JsonIgnore,
 * Json.NET neither writes nor reads it.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Models
{
    [ExcludeFromCodeCoverage]
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        [JsonIgnore]
        public string PrismElementIp { get; set; }
        public string Port { get; set; }
    }
}
