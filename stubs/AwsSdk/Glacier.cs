// Stand-in for the AWSSDK.Glacier package (not served here): ListVaults over the REST-JSON protocol, for the
// caller's own account ("-"); see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Glacier.Model;
using AwsSdkStandIn;

namespace Amazon.Glacier
{
    public class AmazonGlacierClient : StandInServiceClient
    {
        public AmazonGlacierClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "glacier")
        {
        }

        public Task<ListVaultsResponse> ListVaultsAsync(ListVaultsRequest request, CancellationToken cancellationToken = default)
        {
            return RestGetAsync<ListVaultsResponse>("-/vaults" + (string.IsNullOrEmpty(request.Marker) ? string.Empty : "?marker=" + Escape(request.Marker)), cancellationToken, ("x-amz-glacier-version", "2012-06-01"));
        }
    }
}

namespace Amazon.Glacier.Model
{
    public class ListVaultsRequest
    {
        public string Marker { get; set; }
    }

    public class ListVaultsResponse
    {
        public string Marker { get; set; }
        public List<DescribeVaultOutput> VaultList { get; set; } = new List<DescribeVaultOutput>();
    }

    public class DescribeVaultOutput
    {
        public string VaultARN { get; set; }
        public string VaultName { get; set; }
        public long NumberOfArchives { get; set; }
        public long SizeInBytes { get; set; }
    }
}
