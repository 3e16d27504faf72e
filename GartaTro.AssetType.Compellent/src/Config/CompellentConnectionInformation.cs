/*
 * Maps the JSON object that describes an open connection to typed properties, each bound by
 * Newtonsoft.Json to the key named in its attribute. Numeric keys use unsigned types, so a
 * negative number in the JSON fails deserialization instead of being stored. A key missing from
 * the JSON leaves its property at the type default: null, zero or false.
 */
using Newtonsoft.Json;

namespace GartaTro.AssetType.Compellent.Config
{

    public class CompellentConnectionInformation
    {
        [JsonProperty("provider")]
        public string Provider { get; set; }
        [JsonProperty("source")]
        public string Source { get; set; }
        [JsonProperty("sessionKey")]
        public ulong SessionKey { get; set; }
        [JsonProperty("locale")]
        public string Locale { get; set; }
        [JsonProperty("userName")]
        public string UserName { get; set; }
        [JsonProperty("connected")]
        public bool Connected { get; set; }
        [JsonProperty("userId")]
        public uint UserId { get; set; }
        [JsonProperty("providerVersion")]
        public string ProviderVersion { get; set; }
        [JsonProperty("application")]
        public string Application { get; set; }
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }
        [JsonProperty("apiBuild")]
        public uint ApiBuild { get; set; }
        [JsonProperty("connectionKey")]
        public string ConnectionKey { get; set; }
        [JsonProperty("minApiVersion")]
        public string MinApiVersion { get; set; }
        [JsonProperty("applicationVersion")]
        public string ApplicationVersion { get; set; }
        [JsonProperty("commandLine")]
        public bool CommandLine { get; set; }
        [JsonProperty("secureString")]
        public string SecureString { get; set; }
        [JsonProperty("useHttps")]
        public bool UseHttps { get; set; }
        [JsonProperty("webServicesPort")]
        public uint WebServicesPort { get; set; }
        [JsonProperty("hostName")]
        public string HostName { get; set; }
        [JsonProperty("objectType")]
        public string ObjectType { get; set; }
        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }
        [JsonProperty("instanceName")]
        public string InstanceName { get; set; }
    }
}
