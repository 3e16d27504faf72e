// Stand-in for the AWSSDK.CloudWatch package (not served here): ListMetrics and GetMetricData over the Query
// protocol (signing name "monitoring"); see StandInServiceClient.cs.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.CloudWatch.Model;
using Amazon.Runtime;
using AwsSdkStandIn;

namespace Amazon.CloudWatch
{
    public class AmazonCloudWatchClient : StandInServiceClient
    {
        private const string Version = "2010-08-01";

        public AmazonCloudWatchClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "monitoring")
        {
        }

        public Task<ListMetricsResponse> ListMetricsAsync(ListMetricsRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<ListMetricsResponse>("ListMetrics", Version, request, cancellationToken);
        }

        public Task<GetMetricDataResponse> GetMetricDataAsync(GetMetricDataRequest request, CancellationToken cancellationToken = default)
        {
            return QueryAsync<GetMetricDataResponse>("GetMetricData", Version, request, cancellationToken);
        }
    }

    public class ScanBy : ConstantClass
    {
        public static readonly ScanBy TimestampDescending = new ScanBy("TimestampDescending");

        public ScanBy(string value) : base(value) { }
    }
}

namespace Amazon.CloudWatch.Model
{
    public class Dimension
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class DimensionFilter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Metric
    {
        public string Namespace { get; set; }
        public string MetricName { get; set; }
        public List<Dimension> Dimensions { get; set; } = new List<Dimension>();
    }

    public class ListMetricsRequest
    {
        public string Namespace { get; set; }
        public string MetricName { get; set; }
        public List<DimensionFilter> Dimensions { get; set; } = new List<DimensionFilter>();
    }

    public class ListMetricsResponse
    {
        public List<Metric> Metrics { get; set; } = new List<Metric>();
    }

    public class MetricStat
    {
        public Metric Metric { get; set; }
        public int Period { get; set; }
        public string Stat { get; set; }
    }

    public class MetricDataQuery
    {
        public string Id { get; set; }
        public MetricStat MetricStat { get; set; }
        public string Expression { get; set; }
        public bool ReturnData { get; set; }
    }

    public class GetMetricDataRequest
    {
        public DateTime StartTimeUtc { get; set; }
        public DateTime EndTimeUtc { get; set; }
        public ScanBy ScanBy { get; set; }
        public List<MetricDataQuery> MetricDataQueries { get; set; } = new List<MetricDataQuery>();
    }

    public class GetMetricDataResponse
    {
        public List<MetricDataResult> MetricDataResults { get; set; } = new List<MetricDataResult>();
    }

    public class MetricDataResult
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public List<double> Values { get; set; } = new List<double>();
    }
}
