// Stand-in for the AWSSDK.ElasticFileSystem package (not served here): DescribeFileSystems over the
// REST-JSON protocol; see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.ElasticFileSystem.Model;
using Amazon.Runtime;
using AwsSdkStandIn;

namespace Amazon.ElasticFileSystem
{
    public class AmazonElasticFileSystemClient : StandInServiceClient
    {
        public AmazonElasticFileSystemClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "elasticfilesystem")
        {
        }

        public Task<DescribeFileSystemsResponse> DescribeFileSystemsAsync(DescribeFileSystemsRequest request, CancellationToken cancellationToken = default)
        {
            return RestGetAsync<DescribeFileSystemsResponse>("2015-02-01/file-systems" + (string.IsNullOrEmpty(request.Marker) ? string.Empty : "?Marker=" + Escape(request.Marker)), cancellationToken);
        }
    }

    public class PerformanceMode : ConstantClass
    {
        public PerformanceMode(string value) : base(value) { }
    }

    public class ThroughputMode : ConstantClass
    {
        public ThroughputMode(string value) : base(value) { }
    }
}

namespace Amazon.ElasticFileSystem.Model
{
    public class DescribeFileSystemsRequest
    {
        public string Marker { get; set; }
    }

    public class DescribeFileSystemsResponse
    {
        public string Marker { get; set; }
        public string NextMarker { get; set; }
        public List<FileSystemDescription> FileSystems { get; set; } = new List<FileSystemDescription>();
    }

    public class FileSystemDescription
    {
        public string FileSystemId { get; set; }
        public string FileSystemArn { get; set; }
        public string Name { get; set; }
        public PerformanceMode PerformanceMode { get; set; }
        public ThroughputMode ThroughputMode { get; set; }
        public FileSystemSize SizeInBytes { get; set; }
    }

    public class FileSystemSize
    {
        public long ValueInStandard { get; set; }
        public long ValueInIA { get; set; }
    }
}
