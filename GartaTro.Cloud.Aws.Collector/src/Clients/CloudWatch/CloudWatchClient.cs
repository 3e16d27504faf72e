/*
 * Wraps the CloudWatch SDK client behind ICloudWatchClient for one access key pair and region.
 * Each call first checks the request with Guard.ArgumentIsNotNull. It then logs the call name and
 * logs the request at debug level. Finally it forwards the request to the SDK client and returns
 * the SDK task unchanged.
 */
using Amazon;
using Amazon.CloudWatch;
using Amazon.CloudWatch.Model;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Clients.CloudWatch
{
    [ExcludeFromCodeCoverage]
    public class CloudWatchClient : ClientBase, ICloudWatchClient
    {
        /// <summary>
        /// Built on the first Value access, and Lazy's default mode runs the factory at most once
        /// even under concurrent first calls. The key values are read from the credentials object
        /// at that moment, not in the constructor.
        /// </summary>
        private readonly Lazy<AmazonCloudWatchClient> _cloudWatchClient;

        public CloudWatchClient(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            _cloudWatchClient = new Lazy<AmazonCloudWatchClient>(() => new AmazonCloudWatchClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        public Task<ListMetricsResponse> ListMetricsAsync(ListMetricsRequest request, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(request, nameof(request));

            Logger.LogSdkCall(typeof(AmazonCloudWatchClient), nameof(ListMetricsAsync));

            Logger.Log(LogLevel.Debug, request);

            return _cloudWatchClient.Value.ListMetricsAsync(request, cancellationToken);
        }

        /// <summary>
        /// Maps to the SDK's GetMetricData operation. The call is logged under this wrapper's
        /// method name, GetMetricsAsync.
        /// </summary>
        public Task<GetMetricDataResponse> GetMetricsAsync(GetMetricDataRequest request, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(request, nameof(request));

            Logger.LogSdkCall(typeof(AmazonCloudWatchClient), nameof(GetMetricsAsync));

            Logger.Log(LogLevel.Debug, request);

            return _cloudWatchClient.Value.GetMetricDataAsync(request, cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            // Checking IsValueCreated means disposal never builds an SDK client just to release
            // it.
            if (disposing && _cloudWatchClient.IsValueCreated)
            {
                _cloudWatchClient.Value.Dispose();
            }
        }
    }
}
