/*
 * Contract for listing CloudWatch metrics and fetching metric data. It is disposable so
 * implementations can release their SDK client.
 */
using Amazon.CloudWatch.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Clients.CloudWatch
{
    public interface ICloudWatchClient : IDisposable
    {
        Task<ListMetricsResponse> ListMetricsAsync(ListMetricsRequest request, CancellationToken cancellationToken);
        Task<GetMetricDataResponse> GetMetricsAsync(GetMetricDataRequest request, CancellationToken cancellationToken);
    }
}
