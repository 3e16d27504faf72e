/*
 * Describes the top-level JSON shape read with Newtonsoft.Json. AwsRoot pairs the collected
 * Resources with a Status block. Resources groups the per-service models, while Status holds a
 * ResponseStatus for five of those services, whose properties map region codes to status strings.
 * Ecs and Eks appear under Resources but have no entry in Status.
 */
using GartaTro.Aws.Common.Models.Ecs;
using GartaTro.Aws.Common.Models.Eks;
using Newtonsoft.Json;

namespace GartaTro.Aws.Common.Models
{
    public class Resources
    {
        public Ec2 Ec2 { get; set; }
        public S3Buckets S3Buckets { get; set; }
        public S3Glacier S3Glacier { get; set; }
        public Efs Efs { get; set; }
        public Rds Rds { get; set; }
        /// <summary>
        /// Inside this namespace the simple names Eks and Ecs resolve to the child namespaces, so
        /// the classes must be written as Eks.Eks and Ecs.Ecs.
        /// </summary>
        public Eks.Eks Eks { get; set; }
        public Ecs.Ecs Ecs { get; set; }
    }

    public class ResponseStatus
    {
        /// <summary>
        /// JsonProperty maps each hyphenated region code, which cannot be a C# identifier, to a
        /// property. A region key missing from the JSON leaves its property null, and under
        /// Newtonsoft's default settings any keys with no matching property are ignored.
        /// </summary>
        [JsonProperty("us-east-1")] public string UsEast1 { get; set; }

        [JsonProperty("us-east-2")] public string UsEast2 { get; set; }

        [JsonProperty("us-west-1")] public string UsWest1 { get; set; }

        [JsonProperty("us-west-2")] public string UsWest2 { get; set; }

        [JsonProperty("eu-north-1")] public string EuNorth1 { get; set; }

        [JsonProperty("eu-west-1")] public string EuWest1 { get; set; }

        [JsonProperty("eu-west-2")] public string EuWest2 { get; set; }

        [JsonProperty("eu-west-3")] public string EuWest3 { get; set; }

        [JsonProperty("eu-central-1")] public string EuCentral1 { get; set; }

        [JsonProperty("eu-south-1")] public string EuSouth1 { get; set; }

        [JsonProperty("ap-east-1")] public string ApEast1 { get; set; }

        [JsonProperty("ap-northeast-1")] public string ApNortheast1 { get; set; }

        [JsonProperty("ap-northeast-2")] public string ApNortheast2 { get; set; }

        [JsonProperty("ap-northeast-3")] public string ApNortheast3 { get; set; }

        [JsonProperty("ap-south-1")] public string ApSouth1 { get; set; }

        [JsonProperty("ap-southeast-1")] public string ApSoutheast1 { get; set; }

        [JsonProperty("ap-southeast-2")] public string ApSoutheast2 { get; set; }

        [JsonProperty("sa-east-1")] public string SaEast1 { get; set; }

        [JsonProperty("cn-north-1")] public string CnNorth1 { get; set; }

        [JsonProperty("cn-northwest-1")] public string CnNorthwest1 { get; set; }

        [JsonProperty("ca-central-1")] public string CaCentral1 { get; set; }

        [JsonProperty("me-south-1")] public string MeSouth1 { get; set; }

        [JsonProperty("af-south-1")] public string AfSouth1 { get; set; }
    }

    public class Status
    {
        public ResponseStatus Ec2 { get; set; }
        public ResponseStatus Efs { get; set; }
        public ResponseStatus Rds { get; set; }
        public ResponseStatus S3Buckets { get; set; }
        public ResponseStatus S3Glacier { get; set; }
    }

    /// <summary>
    /// Root object; both members are null when their keys are absent from the JSON.
    /// </summary>
    public class AwsRoot
    {
        public Resources Resources { get; set; }
        public Status Status { get; set; }
    }
}
