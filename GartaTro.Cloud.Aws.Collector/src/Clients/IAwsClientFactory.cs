/*
 * Creates one service client per region for EC2, S3, EFS, RDS, CloudWatch, ECS and EKS. The EC2,
 * CloudWatch, ECS and EFS interfaces extend IDisposable, so the caller disposes each client it
 * creates.
 */
using GartaTro.Cloud.Aws.Collector.Clients.Ec2;
using GartaTro.Cloud.Aws.Collector.Clients.S3;
using GartaTro.Cloud.Aws.Collector.Clients.Efs;
using GartaTro.Cloud.Aws.Collector.Clients.Rds;
using GartaTro.Cloud.Aws.Collector.Clients.CloudWatch;
using Amazon;
using GartaTro.Cloud.Aws.Collector.Clients.Ecs;
using GartaTro.Cloud.Aws.Collector.Clients.Eks;

namespace GartaTro.Cloud.Aws.Collector.Clients
{
    public interface IAwsClientFactory
    {
        IEc2Client CreateEc2(RegionEndpoint region);
        IS3Client CreateS3(RegionEndpoint region);
        IEfsClient CreateEfs(RegionEndpoint region);
        IRdsClient CreateRds(RegionEndpoint region);
        ICloudWatchClient CreateCloudWatch(RegionEndpoint region);
        IEcsClient CreateEcs(RegionEndpoint region);
        IEksClient CreateEks(RegionEndpoint region);
    }
}
