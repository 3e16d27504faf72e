/*
 * Maps the major, minor and gitVersion keys of a kubectl version JSON object. All three stay
 * strings as read, with no numeric parsing, and a missing key leaves null.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    [ExcludeFromCodeCoverage]
    public class KubectlVersion
    {
        [JsonProperty("major", NullValueHandling = NullValueHandling.Ignore)]
        public string? Major { get; set; }

        [JsonProperty("minor", NullValueHandling = NullValueHandling.Ignore)]
        public string? Minor { get; set; }

        [JsonProperty("gitVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string? GitVersion { get; set; }
    }
}
