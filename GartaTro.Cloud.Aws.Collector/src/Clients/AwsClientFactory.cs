/*
 * Builds one service wrapper per call for EC2, S3, EFS, RDS, CloudWatch, ECS or EKS. Each wrapper
 * is bound to the region passed in and to the logger and credentials given to the factory once.
 * The constructor also turns on the SDK's process-wide empty-collection setting, so every wrapper
 * made here reads responses under it. Nothing is cached: two calls for the same region return two
 * independent wrappers, each owned by the caller.
 */
namespace GartaTro.Cloud.Aws.Collector.Clients
{
    using System.Diagnostics.CodeAnalysis;
    using GartaTro.Cloud.Aws.Collector.Clients.CloudWatch;
    using GartaTro.Cloud.Aws.Collector.Clients.Ec2;
    using GartaTro.Cloud.Aws.Collector.Clients.Ecs;
    using GartaTro.Cloud.Aws.Collector.Clients.Efs;
    using GartaTro.Cloud.Aws.Collector.Clients.Eks;
    using GartaTro.Cloud.Aws.Collector.Clients.Rds;
    using GartaTro.Cloud.Aws.Collector.Clients.S3;
    using GartaTro.Cloud.Aws.Collector.Model;
    using GartaTro.Cloud.Aws.Collector.Utilities;
    using GartaTro.Cloud.Aws.Collector.Utilities.Logging;

    [ExcludeFromCodeCoverage]
    public class AwsClientFactory : IAwsClientFactory
    {
        /// <summary>
        /// Both are handed unchanged to every wrapper this factory creates, so all of them log to
        /// one logger and use the same credentials.
        /// </summary>
        private readonly ILogger _logger;
        private readonly Credentials _credentials;

        public AwsClientFactory(ILogger logger, Credentials credentials)
        {
            Guard.ArgumentIsNotNull(logger, "logger");
            Guard.ArgumentIsNotNull(credentials, "credentials");
            // The collectors read empty lists where the SDK (v4) would leave them null.
            Amazon.AWSConfigs.InitializeCollections = true;
            _logger = logger;
            _credentials = credentials;
        }

        public IEc2Client CreateEc2(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new Ec2Client(_logger, _credentials, region);
        }

        public IS3Client CreateS3(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new S3Client(_logger, _credentials, region);
        }

        /// <summary>
        /// As with the S3, RDS and EKS wrappers, the EFS wrapper builds its SDK client only on its
        /// first call, so creating one here does no network work.
        /// </summary>
        public IEfsClient CreateEfs(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new EfsClient(_logger, _credentials, region);
        }

        public IRdsClient CreateRds(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new RdsClient(_logger, _credentials, region);
        }

        public ICloudWatchClient CreateCloudWatch(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new CloudWatchClient(_logger, _credentials, region);
        }

        public IEcsClient CreateEcs(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new EcsClient(_logger, _credentials, region);
        }

        public IEksClient CreateEks(Amazon.RegionEndpoint region)
        {
            Guard.ArgumentIsNotNull(region, "region");
            return new EksClient(_logger, _credentials, region);
        }
    }
}
