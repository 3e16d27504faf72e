/*
 * Defines the fixed set of resource groups that collectors report under. Each group is one shared
 * static instance that pairs a key taken from its property name with a readable description.
 * Because the constructor is private, no other instances of this type can be made outside it.
 */
using GartaTro.Cloud.Aws.Collector.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Cloud.Aws.Collector.Collectors
{
    [ExcludeFromCodeCoverage]
    public class AwsResourceGroup : ResourceGroup
    {
        public static ResourceGroup Ec2 { get; } = new AwsResourceGroup(nameof(Ec2), "EC2 Instances");
        public static ResourceGroup S3Buckets { get; } = new AwsResourceGroup(nameof(S3Buckets), "S3 Buckets");
        public static ResourceGroup S3Glacier { get; } = new AwsResourceGroup(nameof(S3Glacier), "S3 Glacier Vaults");
        public static ResourceGroup Efs { get; } = new AwsResourceGroup(nameof(Efs), "Elastic File Systems");
        public static ResourceGroup Rds { get; } = new AwsResourceGroup(nameof(Rds), "Relational Databases");
        public static ResourceGroup Ecs { get; } = new AwsResourceGroup(nameof(Ecs), "ECS Inventory");
        public static ResourceGroup Eks { get; } = new AwsResourceGroup(nameof(Eks), "EKS Instances");
        private AwsResourceGroup(string key, string description) : base(key, description) { }
    }
}
