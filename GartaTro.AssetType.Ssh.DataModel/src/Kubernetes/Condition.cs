/*
 * Maps one Kubernetes condition entry from JSON using Newtonsoft attributes. Each property reads
 * the lower-camel-case key named in its attribute, and a null or absent key leaves the property at
 * its default.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.DataModel.Kubernetes
{
    [ExcludeFromCodeCoverage]
    public class Condition
    {
        /// <summary>
        /// Both timestamps are non-nullable DateTime, so a missing or null value leaves
        /// DateTime.MinValue instead of stopping the read.
        /// </summary>
        [JsonProperty("lastHeartbeatTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime LastHeartbeatTime { get; set; }

        [JsonProperty("lastTransitionTime", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime LastTransitionTime { get; set; }

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string? Message { get; set; }

        [JsonProperty("reason", NullValueHandling = NullValueHandling.Ignore)]
        public string? Reason { get; set; }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string? Status { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string? Type { get; set; }
    }
}
