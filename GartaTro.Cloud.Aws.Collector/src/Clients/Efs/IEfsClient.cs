/*
 * Contract for describing EFS file systems, disposable along with its client.
 */
using Amazon.ElasticFileSystem.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Clients.Efs
{
    public interface IEfsClient : IDisposable
    {
        Task<DescribeFileSystemsResponse> DescribeFileSystemsAsync(CancellationToken cancellationToken);
    }
}
