/*
 * Groups the EC2, Auto Scaling, classic ELB and ELB v2 SDK clients behind IEc2Client for one
 * region and one access key pair. Each method logs the SDK call, checks any argument it takes, and
 * forwards the call to the matching SDK client. An SDK client is only constructed once a method
 * that needs it is called. Most methods return the single response the service sends, while
 * DescribeAutoScalingGroupsAsync pages through the results itself. Dispose releases whichever SDK
 * clients were actually created.
 */
using Amazon;
using Amazon.AutoScaling;
using Amazon.AutoScaling.Model;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.ElasticLoadBalancing;
using Amazon.ElasticLoadBalancingV2;
using Amazon.ElasticLoadBalancingV2.Model;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using AWSELBv1 = Amazon.ElasticLoadBalancing.Model;

namespace GartaTro.Cloud.Aws.Collector.Clients.Ec2
{
    [ExcludeFromCodeCoverage]
    public class Ec2Client : ClientBase, IEc2Client
    {
        /// <summary>
        /// Four SDK clients share the same key pair and region. Lazy defers each one until a method
        /// needs it, and in its default mode the factory runs at most once even when first calls
        /// happen concurrently.
        /// </summary>
        private readonly Lazy<AmazonEC2Client> _ec2Client;
        private readonly Lazy<AmazonAutoScalingClient> _autoScalingClient;
        private readonly Lazy<AmazonElasticLoadBalancingClient> _loadBalancingV1Client;
        private readonly Lazy<AmazonElasticLoadBalancingV2Client> _loadBalancingV2Client;

        public Ec2Client(ILogger logger, Credentials credentials, RegionEndpoint region) : base(logger)
        {
            // Both arguments are checked here because the lambdas below only capture them and
            // would not touch them until the first SDK call.
            Guard.ArgumentIsNotNull(credentials, nameof(credentials));
            Guard.ArgumentIsNotNull(region, nameof(region));

            // The key values are read when Value is first accessed, not now, so the credentials
            // object supplies whatever it holds at that moment.
            _ec2Client = new Lazy<AmazonEC2Client>(() => new AmazonEC2Client(credentials.AccessKeyId, credentials.SecretAccessKey, region));
            _autoScalingClient = new Lazy<AmazonAutoScalingClient>(() => new AmazonAutoScalingClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
            _loadBalancingV1Client = new Lazy<AmazonElasticLoadBalancingClient>(() => new AmazonElasticLoadBalancingClient(credentials.AccessKeyId, credentials.SecretAccessKey, region));
            _loadBalancingV2Client = new Lazy<AmazonElasticLoadBalancingV2Client>(() => new AmazonElasticLoadBalancingV2Client(credentials.AccessKeyId, credentials.SecretAccessKey, region));
        }

        public Task<DescribeRegionsResponse> DescribeRegionsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEC2Client), nameof(DescribeRegionsAsync));

            return _ec2Client.Value.DescribeRegionsAsync(cancellationToken);
        }

        /// <summary>
        /// No request object and no NextToken loop are used, so the result is the single page the
        /// service returns for an unfiltered call.
        /// </summary>
        public Task<DescribeInstancesResponse> DescribeInstancesAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEC2Client), nameof(DescribeInstancesAsync));

            return _ec2Client.Value.DescribeInstancesAsync(cancellationToken);
        }

        /// <summary>
        /// The caller's request is logged at debug level before it is sent, and it is forwarded to
        /// the SDK unchanged.
        /// </summary>
        public Task<DescribeInstanceTypesResponse> DescribeInstanceTypesAsync(DescribeInstanceTypesRequest request, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(request, nameof(request));

            Logger.LogSdkCall(typeof(AmazonEC2Client), nameof(DescribeInstanceTypesAsync));

            Logger.Log(LogLevel.Debug, request);

            return _ec2Client.Value.DescribeInstanceTypesAsync(request, cancellationToken);
        }

        public Task<DescribeVolumesResponse> DescribeVolumesAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEC2Client), nameof(DescribeVolumesAsync));

            return _ec2Client.Value.DescribeVolumesAsync(cancellationToken);
        }

        /// <summary>
        /// Uses the Auto Scaling client rather than EC2; follows NextToken until every page of
        /// groups has been collected into the first response.
        /// </summary>
        public async Task<DescribeAutoScalingGroupsResponse> DescribeAutoScalingGroupsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonAutoScalingClient), nameof(DescribeAutoScalingGroupsAsync));

            // One request object is reused for every page; only its NextToken changes between
            // calls.
            var request = new DescribeAutoScalingGroupsRequest();
            var response = await _autoScalingClient.Value.DescribeAutoScalingGroupsAsync(request, cancellationToken).ConfigureAwait(false);
            // response accumulates the result returned to the caller, while page holds the latest
            // reply, whose NextToken drives the loop. Example: pages of 50, 50 and 20 groups leave
            // 120 groups in response after three calls.
            var page = response;
            // Both null and empty tokens end the loop, so a single-page result costs exactly one
            // call.
            while (!string.IsNullOrEmpty(page.NextToken))
            {
                request.NextToken = page.NextToken;
                page = await _autoScalingClient.Value.DescribeAutoScalingGroupsAsync(request, cancellationToken).ConfigureAwait(false);
                response.AutoScalingGroups.AddRange(page.AutoScalingGroups);
            }
            // Cleared because response still carries the first page's token, which no longer
            // describes the merged result.
            response.NextToken = null;
            return response;
        }

        /// <summary>
        /// Targets classic load balancers. Its response type comes through the AWSELBv1 alias
        /// because the unqualified DescribeLoadBalancersResponse in this file resolves to the v2
        /// model.
        /// </summary>
        public Task<AWSELBv1.DescribeLoadBalancersResponse> DescribeLoadBalancersV1Async(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonElasticLoadBalancingClient), nameof(DescribeLoadBalancersV1Async));

            return _loadBalancingV1Client.Value.DescribeLoadBalancersAsync(cancellationToken);
        }

        public Task<DescribeLoadBalancersResponse> DescribeLoadBalancersV2Async(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonElasticLoadBalancingV2Client), nameof(DescribeLoadBalancersV2Async));

            // An empty v2 request is built explicitly and sent once, so the response holds a
            // single page.
            return _loadBalancingV2Client.Value.DescribeLoadBalancersAsync(new DescribeLoadBalancersRequest(), cancellationToken);
        }

        public Task<DescribeTargetGroupsResponse> DescribeTargetGroupsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonElasticLoadBalancingV2Client), nameof(DescribeTargetGroupsAsync));

            return _loadBalancingV2Client.Value.DescribeTargetGroupsAsync(new DescribeTargetGroupsRequest(), cancellationToken);
        }

        /// <summary>
        /// Describes the targets of exactly one target group. The request is logged after it is
        /// built, so the logged object is the one that is sent.
        /// </summary>
        public Task<DescribeTargetHealthResponse> DescribeTargetHealthAsync(string targetGroupArn, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(targetGroupArn, nameof(targetGroupArn));

            Logger.LogSdkCall(typeof(AmazonElasticLoadBalancingV2Client), nameof(DescribeTargetHealthAsync));

            var describeTargetHealthRequest = new DescribeTargetHealthRequest()
            {
                TargetGroupArn = targetGroupArn
            };

            Logger.Log(LogLevel.Debug, describeTargetHealthRequest);

            return _loadBalancingV2Client.Value.DescribeTargetHealthAsync(describeTargetHealthRequest, cancellationToken);
        }

        public Task<DescribeSnapshotsResponse> DescribeSnapshotsAsync(CancellationToken cancellationToken)
        {
            Logger.LogSdkCall(typeof(AmazonEC2Client), nameof(DescribeSnapshotsAsync));

            var describeSnapshotsRequest = new DescribeSnapshotsRequest();
            // Restricts the listing to snapshots owned by the account whose keys sign the request.
            // Without an owner filter, EC2 also returns snapshots that are public or shared with
            // that account.
            describeSnapshotsRequest.OwnerIds.Add("self");

            Logger.Log(LogLevel.Debug, describeSnapshotsRequest);

            return _ec2Client.Value.DescribeSnapshotsAsync(describeSnapshotsRequest, cancellationToken);
        }

        /// <summary>
        /// Each SDK client is disposed only if its Lazy was realised, so disposal never constructs
        /// a client just to release it. When disposing is false, nothing is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ec2Client.IsValueCreated)
                {
                    _ec2Client.Value.Dispose();
                }

                if (_autoScalingClient.IsValueCreated)
                {
                    _autoScalingClient.Value.Dispose();
                }

                if (_loadBalancingV1Client.IsValueCreated)
                {
                    _loadBalancingV1Client.Value.Dispose();
                }

                if (_loadBalancingV2Client.IsValueCreated)
                {
                    _loadBalancingV2Client.Value.Dispose();
                }
            }
        }
    }
}
