/*
 * Gathers EC2-related resources across regions into one Ec2Response: instances, EBS volumes and
 * snapshots, Auto Scaling groups and both load balancer generations, with CloudWatch statistics
 * added when Config.QueryPerformanceData is set. InvokeAsync hands the per-region worker and a
 * merge lambda to the base class's cross-region helper, and the lambda flattens every region's
 * seven-part tuple into the response lists. Within a region, volumes are read first because
 * snapshots and instances are converted against them; each instance then gets its instance type
 * and disk metrics, followed by groups and load balancers. An instance-type cache guarded by a
 * semaphore is shared by all regions for the collector's lifetime and released in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.AutoScaling.Model;
using Amazon.CloudWatch;
using Amazon.CloudWatch.Model;
using Amazon.EC2.Model;
using Amazon.ElasticLoadBalancing.Model;
using Amazon.ElasticLoadBalancingV2;
using Amazon.ElasticLoadBalancingV2.Model;
using GartaTro.Cloud.Aws.Collector.Clients.CloudWatch;
using GartaTro.Cloud.Aws.Collector.Clients.Ec2;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.CloudWatch;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using Ec2Instance = GartaTro.Cloud.Aws.Collector.Model.Ec2.Ec2Instance;
using EbsSnapshot = GartaTro.Cloud.Aws.Collector.Model.Ec2.EbsSnapshot;
using EbsVolume = GartaTro.Cloud.Aws.Collector.Model.Ec2.EbsVolume;
using Ec2InstanceType = GartaTro.Cloud.Aws.Collector.Model.Ec2.Ec2InstanceType;
using Ec2Response = GartaTro.Cloud.Aws.Collector.Model.Ec2.Ec2Response;
using AutoScalingGroup = GartaTro.Cloud.Aws.Collector.Model.Ec2.AutoScalingGroup;
using LoadBalancerV1 = GartaTro.Cloud.Aws.Collector.Model.Ec2.LoadBalancerV1;
using LoadBalancerV2 = GartaTro.Cloud.Aws.Collector.Model.Ec2.LoadBalancerV2;
using Ec2VolumeSnapshot = GartaTro.Cloud.Aws.Collector.Model.Ec2.Ec2VolumeSnapshot;
using Tag = Amazon.EC2.Model.Tag;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Ec2
{
	/// <summary>
	/// Collects EC2 resources.
	/// </summary>
	public class Ec2Collector : CollectorBase<Ec2Response>
	{
		/// <summary>
		/// Instance type details keyed only by the instance type string, filled on first request
		/// and reused for every later instance of that type in any region.
		/// </summary>
		private readonly ConcurrentDictionary<string, Ec2InstanceType> _instanceTypes = new ConcurrentDictionary<string, Ec2InstanceType>();
		/// <summary>
		/// Single-slot gate so that only one caller at a time can query and fill _instanceTypes for
		/// a missing key; Dispose releases it and sets the field to null.
		/// </summary>
		private SemaphoreSlim _instanceTypesSemaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Initializes a new instance of the <see cref="Ec2Collector"/> class.
		/// </summary>
		/// <param name="config"></param>
		/// <param name="logger"></param>
		/// <param name="clientFactory"></param>
		public Ec2Collector(Config config, ILogger logger, Clients.IAwsClientFactory clientFactory)
			: base(config, logger, clientFactory)
		{
		}

		/// <inheritdoc />
		public override ResourceGroup ResourceGroup => AwsResourceGroup.Ec2;

		/// <inheritdoc />
		public override Task<Ec2Response> InvokeAsync(
			IProgress<ProgressCollectorState> collectorProgress,
			CancellationToken cancellationToken)
		{
			// The task is returned without being awaited, so this catch sees only exceptions
			// raised before the task exists, such as the guard below failing; later faults travel
			// inside the returned task.
			try
			{
				Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

				// One status object for the whole resource group; the same instance is captured by
				// the merge lambda and passed to the cross-region helper, so the response reports
				// what the regions recorded.
				var status = new ResourceGroupStatus(ResourceGroup, Config);

				return this.GetItemsAcrossRegionsAsync(
					GetEc2ResourcesByRegionAsync,
					(result) =>
					{
						// Item1 to Item7 follow the tuple order returned by
						// GetEc2ResourcesByRegionAsync; reordering that tuple without changing
						// these lines would put resources in the wrong lists.
						var response = new Ec2Response(status);
						response.Instances
							.AddRange(result.SelectMany(r => r.Item1));
						response.OrphanedEbsVolumes
							.AddRange(result.SelectMany(r => r.Item2));
						response.OrphanedSnapshots
							.AddRange(result.SelectMany(r => r.Item3));
						response.AutoScalingGroups
							.AddRange(result.SelectMany(r => r.Item4));
						response.LoadBalancersV1
							.AddRange(result.SelectMany(r => r.Item5));
						response.LoadBalancersV2
							.AddRange(result.SelectMany(r => r.Item6));
						response.Ec2VolumeSnapshots
							.AddRange(result.SelectMany(r => r.Item7));
						// The second value is the item count reported with the merged response,
						// taken from the response itself after all lists are filled.
						return (response, response.TotalItems);
					},
					status,
					collectorProgress,
					cancellationToken);
			}
			catch (Exception exception)
			{
				this.Logger.Log(LogLevel.Warning, exception);
				throw;
			}
		}

		private async Task<(
			Ec2Instance[] newInstances,
			EbsVolume[] orphanedVolumes,
			EbsSnapshot[] orphanedSnapshots,
			AutoScalingGroup[] autoScalingGroups,
			LoadBalancerV1[] loadBalancersV1,
			LoadBalancerV2[] loadBalancersV2,
			Ec2VolumeSnapshot[] ec2VolumeSnapshots
			)>
			GetEc2ResourcesByRegionAsync(
				RegionEndpoint region,
				StatusState statusState,
				IProgress<ProgressAwsRegionState> regionProgress,
				CancellationToken cancellationToken)
		{
			// Region and progress are checked up front; statusState is used unchecked and is
			// passed to every HandleExceptionAsync call below.
			Guard.ArgumentIsNotNull(region, nameof(region));
			Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

			// Every result starts as an empty array or list, so any part not reached comes back
			// empty rather than null.
			var orphanedEbsVolumes = new EbsVolume[0];
			var orphanedEbsSnapshots = new EbsSnapshot[0];
			var newInstances = new List<Ec2Instance>();
			var autoScalingGroups = new AutoScalingGroup[0];
			var loadBalancersV1 = new LoadBalancerV1[0];
			var loadBalancersV2 = new LoadBalancerV2[0];
			var ec2VolumeSnapshots = new Ec2VolumeSnapshot[0];

			// The whole region runs under StatusType.Error, while each nested step below uses
			// StatusType.Warning, so a failure in a secondary step is reported at the lower level
			// and the remaining steps still run.
			await HandleExceptionAsync(
				region,
				statusState,
				StatusType.Error,
				async () =>
				{
					using var disposableScope = new LoggerScope(
					Logger,
					LogLevel.Info,
					$"Collecting {ResourceGroup.Description} for region {region.SystemName}");

					// One EC2 client serves the whole region and is disposed when this lambda
					// ends, so the helper methods given it must finish before then.
					using var ec2Client = ClientFactory.CreateEc2(region);

					// Volumes come first because snapshot conversion, instance conversion and the
					// orphan check all take this array.
					var ebsVolumes = await GetEbsVolumesAsync(ec2Client, region, statusState, cancellationToken)
						.ConfigureAwait(false);

					var ebsSnapshots = new EbsSnapshot[0];

					// Snapshot retrieval has its own wrapper; if it fails, ebsSnapshots stays
					// empty and the orphan check below finds no snapshots while instances are
					// still collected.
					await HandleExceptionAsync(
						region,
						statusState,
						StatusType.Warning,
						async () =>
						{
							// One describe call feeds two conversions: the snapshot model linked
							// to the volumes, and the Ec2VolumeSnapshot form.
							var ebsSnapshotsResponse = await ec2Client.DescribeSnapshotsAsync(cancellationToken)
								.ConfigureAwait(false);
							Logger.Log(LogLevel.Debug, ebsSnapshotsResponse);
							ebsSnapshots = ebsSnapshotsResponse.Convert(region, ebsVolumes, cancellationToken).ToArray();

							// Get snapshots in the Ec2VolumeSnapshot format
							ec2VolumeSnapshots = ebsSnapshotsResponse.ConvertToEc2VolumeSnapshots(cancellationToken).ToArray();
						},
						null,
						false)
						.ConfigureAwait(false);

					var describeInstancesResponse = await ec2Client.DescribeInstancesAsync(cancellationToken)
						.ConfigureAwait(false);
					Logger.Log(LogLevel.Debug, describeInstancesResponse);
					var instances = describeInstancesResponse.GetInstances().ToArray();

					// The progress total starts at the instance count; the group and load balancer
					// methods later add their own counts to the same object.
					var progressState = new ProgressAwsRegionState(instances.Length, region.SystemName);

					// Groups and load balancers are fetched only inside this block, so a region
					// with no instances returns empty arrays for them.
					if (instances.Length > 0)
					{
						foreach (var instance in instances)
						{
							// Checked once per instance so a cancellation stops the loop between
							// instances instead of after the whole region.
							cancellationToken.ThrowIfCancellationRequested();

							var newInstance = instance.Convert(region, ebsVolumes, cancellationToken);

							// Looked up per instance, but the cache means each distinct type is
							// queried only once; for ten instances of two types, two
							// DescribeInstanceTypes calls are made.
							var ec2InstanceType = await GetEc2InstanceTypeAsync(
								region,
								instance.InstanceType.Value,
								cancellationToken).ConfigureAwait(false);

							newInstance.SetInstanceType(ec2InstanceType);

							// Admin logic (example): Check EC2 instance logical disk size

							await GetDiskUsedMetricAsync(
								region,
								newInstance,
								statusState,
								cancellationToken)
								.ConfigureAwait(false);

							// The instance is added only after conversion, type lookup and the
							// disk metric step have returned.
							newInstances.Add(newInstance);

							regionProgress.Report(progressState.IncrementCompleted());

							// Performance statistics run after the progress report, so the
							// reported count tracks converted instances, not finished metric
							// calls.
							if (this.Config.QueryPerformanceData)
							{
								await GetInstancePerformanceMetricsAsync(region, newInstance, statusState, cancellationToken)
									.ConfigureAwait(false);
							}
						}

						// The three follow-up fetches run in sequence and share progressState, so
						// each adds its count to Total before reporting its own completions.
						autoScalingGroups = await GetAutoScalingGroupsAsync(
							ec2Client,
							region,
							newInstances,
							statusState,
							progressState,
							regionProgress,
							cancellationToken)
							.ConfigureAwait(false);

						loadBalancersV1 = await GetLoadBalancersV1Async(
							ec2Client,
							region,
							newInstances,
							statusState,
							progressState,
							regionProgress,
							cancellationToken)
							.ConfigureAwait(false);

						loadBalancersV2 = await GetLoadBalancersV2Async(
							ec2Client,
							region,
							newInstances,
							statusState,
							progressState,
							regionProgress,
							cancellationToken)
							.ConfigureAwait(false);
					}

					// Admin logic (example): Check for volumes that are orphaned, that is,
					// not attached to an instance
					orphanedEbsVolumes = ebsVolumes.GetOrphanedVolumes().ToArray();

					// Admin logic (example): Check for snapshots that are orphanned, that
					// is, not attached to a volume
					orphanedEbsSnapshots = ebsSnapshots.GetOrphanedSnapshots().ToArray();

					// Reached only when every step above returns, which marks the region
					// successful.
					statusState.SetStatus(StatusType.Success);

					// The completed count covers instances, orphaned volumes and orphaned
					// snapshots; groups, load balancers and the volume-snapshot list are not
					// included.
					disposableScope.Completed(
						newInstances.Count +
						orphanedEbsVolumes.Length +
						orphanedEbsSnapshots.Length);
				})
				.ConfigureAwait(false);

			// The list is copied to an array here so the tuple holds fixed arrays like the other
			// six parts.
			return (
				newInstances.ToArray(),
				orphanedEbsVolumes,
				orphanedEbsSnapshots,
				autoScalingGroups,
				loadBalancersV1,
				loadBalancersV2,
				ec2VolumeSnapshots);
		}

		/// <summary>
		/// Reads all volumes in the region and, when performance data is requested, attaches a week
		/// of CloudWatch statistics to each volume object in place before returning the same array.
		/// </summary>
		private async Task<EbsVolume[]> GetEbsVolumesAsync(
			IEc2Client ec2Client, RegionEndpoint region, StatusState statusState, CancellationToken cancellationToken)
		{
			// Get the volumes in the region
			var describeVolumesResponse = await ec2Client.DescribeVolumesAsync(cancellationToken)
				.ConfigureAwait(false);
			Logger.Log(LogLevel.Debug, describeVolumesResponse);
			// Converted to an array so the loop below mutates the same volume objects that are
			// returned and later used by snapshots and instances.
			var ebsVolumes = describeVolumesResponse.Convert(region, cancellationToken).ToArray();

			// Query the CloudWatch metrics for each volume in the DescribeVolumes
			// response
			if (this.Config.QueryPerformanceData)
			{
				foreach (var volume in ebsVolumes)
				{
					// Each volume has its own wrapper, so a metrics failure is tagged with that
					// volume's ID and the loop moves on to the next volume.
					await HandleExceptionAsync(
						region,
						statusState,
						StatusType.Warning,
						async () =>
						{
							var metricsRequest = new GetMetricDataRequest()
								.SetTimePastWeek();

							// Every query in this request is scoped to the one volume through this
							// single VolumeId dimension.
							var dimensions = new[]
							{
								new Amazon.CloudWatch.Model.Dimension()
								{
									Name = "VolumeId",
									Value = volume.VolumeId
								}
							};

							metricsRequest.AddQueriesWithCalculatedMinAvgMax(
								"AWS/EBS",
								new[] { "VolumeReadBytes", "VolumeWriteBytes", "VolumeIdleTime" },
								dimensions,
								"Average");

							// Read and write each add their own time, ops, latency and IOPS
							// queries; the prefixes keep the query IDs distinct within one
							// request.
							AddLatencyAndIopsQueries(
								metricsRequest,
								"AWS/EBS",
								"Read",
								dimensions);

							AddLatencyAndIopsQueries(
								metricsRequest,
								"AWS/EBS",
								"Write",
								dimensions);

							// A fresh CloudWatch client is created and disposed for each volume.
							using (var cloudWatchClient = ClientFactory.CreateCloudWatch(region))
							{
								var metricsResponse = await cloudWatchClient.GetMetricsAsync(metricsRequest, cancellationToken)
									.ConfigureAwait(false);
								Logger.Log(LogLevel.Debug, metricsResponse);
								// Statistics are set from the response of all queries built above
								// for this volume.
								volume.Statistics.Set(metricsResponse);
							}
						},
						ex =>
						{
							ex.AddData("volumeId", volume.VolumeId);
						})
						.ConfigureAwait(false);
				}
			}

			return ebsVolumes;
		}

		/// <summary>
		/// Adds <see cref="GetMetricDataQuery"/> objects to the
		/// <paramref name="metricsRequest"/>
		/// for the associated CloudWatch EBS latency and IOPS metrics.
		/// </summary>
		/// <param name="metricsRequest"></param>
		/// <param name="namespace"></param>
		/// <param name="readOrWrite">Must be <c>Read</c> or <c>Write</c>.</param>
		/// <param name="dimensions"></param>
		private static void AddLatencyAndIopsQueries(
			GetMetricDataRequest metricsRequest,
			string @namespace,
			string readOrWrite,
			IEnumerable<Amazon.CloudWatch.Model.Dimension> dimensions)
		{
			// The argument must be non-empty so that its first character can be inspected below.
			Guard.ArgumentIsNotNullOrEmpty(readOrWrite, nameof(readOrWrite));

			// The capital matters because the argument is spliced into metric names, so "Read"
			// gives "VolumeTotalReadTime" and "VolumeReadOps"; query IDs use the lower-first form,
			// since CloudWatch query IDs must start with a lowercase letter.
			if (!char.IsUpper(readOrWrite[0]))
			{
				throw new ArgumentException("The first letter of the readOrWrite parameter must be uppercase.");
			}

			// Materialised once so both SetMetric calls get the same array instead of enumerating
			// the input twice.
			var dimensionArray = dimensions.ToArray();

			var readOrWriteLower = readOrWrite.ToLowerFirst();
			// The time and ops queries are the raw inputs; the expressions below refer to them by
			// these IDs, so the IDs must stay in step with the expression text.
			metricsRequest.AddQueryWithStat(readOrWriteLower + "Time", CloudWatchConstants.SecondsInFiveMinutes, "Average")
				.SetMetric(@namespace, "VolumeTotal" + readOrWrite + "Time", dimensionArray);
			metricsRequest.AddQueryWithStat(readOrWriteLower + "Ops", CloudWatchConstants.SecondsInFiveMinutes, "Average")
				.SetMetric(@namespace, "Volume" + readOrWrite + "Ops", dimensionArray);

			// Latency is time multiplied by 1,000,000 and divided by ops, yielding 0 when ops is
			// zero and nothing unless both series have data; with time 2 and ops 400 the value is
			// 2 × 1,000,000 / 400 = 5000.
			metricsRequest.AddQueryWithExpression(
				readOrWriteLower + "Latency",
				"IF (" + readOrWriteLower + "Time && " + readOrWriteLower + "Ops, IF(" +
					readOrWriteLower + "Ops > 0, " + readOrWriteLower + "Time * 1000000 / " +
					readOrWriteLower + "Ops, 0))");
			metricsRequest.AddMinAvgMaxQueriesForExistingQuery(readOrWriteLower + "Latency");

			// IOPS divides the ops count by that series' period; with 600 ops over a 300-second
			// period the result is 2.
			metricsRequest.AddQueryWithExpression(
				readOrWriteLower + "Iops",
				readOrWriteLower + "Ops / PERIOD(" + readOrWriteLower + "Ops)");
			metricsRequest.AddMinAvgMaxQueriesForExistingQuery(readOrWriteLower + "Iops");
		}

		/// <summary>
		/// Adds CPU, disk and memory statistics to one instance; all three lookups share one
		/// wrapper, so a failure in any of them skips the remaining ones and is tagged with the
		/// instance ID.
		/// </summary>
		private Task GetInstancePerformanceMetricsAsync(
			RegionEndpoint region, Ec2Instance instance, StatusState statusState, CancellationToken cancellationToken)
		{
			return HandleExceptionAsync(
				region,
				statusState,
				StatusType.Warning,
				async () =>
				{
					var stats = await GetPerformanceStatsAsync(
						region,
						"AWS/EC2",
						new[]
						{
							"CPUUtilization",
							"DiskReadOps",
							"DiskWriteOps",
							"DiskReadBytes",
							"DiskWriteBytes"
						},
						"InstanceId",
						instance.InstanceId,
						false,
						cancellationToken)
						.ConfigureAwait(false);
					instance.Statistics.Set(stats);

					// Memory comes from the CloudWatch agent namespace, which has data only where
					// the agent runs; both the Linux and the Windows metric names are tried.
					var linuxMemUsedStat = await GetPerformanceStatsAsync(
						region,
						"CWAgent",
						"mem_used_percent",
						"InstanceId",
						instance.InstanceId,
						true,
						cancellationToken)
						.ConfigureAwait(false);

					var windowsMemUsedStat = await GetPerformanceStatsAsync(
						region,
						"CWAgent",
						"Memory % Committed Bytes In Use",
						"InstanceId",
						instance.InstanceId,
						true,
						cancellationToken)
						.ConfigureAwait(false);

					// The Linux value wins when both exist; when neither returns anything, memory
					// is left unset.
					if (linuxMemUsedStat != null || windowsMemUsedStat != null)
					{
						instance.Statistics.SetMemory(linuxMemUsedStat ?? windowsMemUsedStat);
					}
				},
				ex =>
				{
					ex.AddData("instanceId", instance.InstanceId);
				});
		}

		/// <summary>
		/// Returns cached details for an instance type, querying EC2 only when the type is missing,
		/// with a second check inside the semaphore so concurrent regions asking for the same new
		/// type make one call.
		/// </summary>
		private async Task<Ec2InstanceType> GetEc2InstanceTypeAsync(
			RegionEndpoint region, string instanceType, CancellationToken cancellationToken)
		{
			Guard.ArgumentIsNotNull(region, nameof(region));
			Guard.ArgumentIsNotNull(instanceType, nameof(instanceType));

			// Fast path with no lock: once a type is cached, callers never wait on the semaphore.
			if (!_instanceTypes.ContainsKey(instanceType))
			{
				await _instanceTypesSemaphore.WaitAsync(cancellationToken)
					.ConfigureAwait(false);

				try
				{
					// Checked again after acquiring the gate, since another caller may have filled
					// this key while this one waited.
					if (!_instanceTypes.ContainsKey(instanceType))
					{
						// The client is created for the region of the first instance that needs
						// this type; the result is then reused for that type in every region.
						using var ec2Client = ClientFactory.CreateEc2(region);

						var request = new DescribeInstanceTypesRequest()
						{
							InstanceTypes = new List<string>() { instanceType }
						};

						var response = await ec2Client.DescribeInstanceTypesAsync(request, cancellationToken)
							.ConfigureAwait(false);
						Logger.Log(LogLevel.Debug, response);

						_instanceTypes[instanceType] = response.Convert();
					}
				}
				finally
				{
					// Released in finally so a failed or cancelled describe call does not leave
					// later lookups blocked forever.
					_instanceTypesSemaphore.Release();
				}
			}

			// Reached only after the key was present or has just been added; if the describe call
			// threw, the exception propagates and this line is not reached.
			return _instanceTypes[instanceType];
		}

		/// <summary>
		/// Looks for CloudWatch agent disk metrics for one instance, trying the Linux name and then
		/// the Windows name, and for each name that exists builds paired used and size queries
		/// whose results are combined into per-disk percentages.
		/// </summary>
		private Task GetDiskUsedMetricAsync(
			RegionEndpoint region,
			Ec2Instance instance,
			StatusState statusState,
			CancellationToken cancellationToken)
		{
			return HandleExceptionAsync(
				region,
				statusState,
				StatusType.Warning,
				async () =>
				{
					// One client serves both metric names and every query for this instance.
					using var cloudWatchClient = ClientFactory.CreateCloudWatch(region);
					var metricsNames = new[]
					{
						"disk_used_percent",
						"LogicalDisk % Free Space",
					};

					foreach (var metricName in metricsNames)
					{
						var listMetricsRequest = new ListMetricsRequest().Set(
							"CWAgent",
							metricName,
							"InstanceId",
							instance.InstanceId);

						var listMetricsResponse = await cloudWatchClient.ListMetricsAsync(listMetricsRequest, cancellationToken)
							.ConfigureAwait(false);
						Logger.Log(LogLevel.Debug, listMetricsResponse);

						// A name the agent never published returns no metrics and is skipped, so
						// an instance without the agent makes only the two list calls.
						if (listMetricsResponse.Metrics.Count > 0)
						{
							// The result for "disk_used_percent" marks the Linux path; any other
							// name here takes the Windows path.
							var isLinux = metricName == "disk_used_percent";

							// We'll create two different requests. The first will get
							// the actual metric. The second will be used to get the total
							// volume size.
							var metricsRequest = new GetMetricDataRequest().SetTimePastWeek();
							var sizeMetricRequest = new GetMetricDataRequest().SetTimePastWeek();

							// Query IDs are single letters counting up from 'a', so for three
							// disks the IDs are "a", "b" and "c".
							char chart = 'a';

							// Store the query ID to the associated metric to create IopsStats
							// for each returned result, matched on ID, after querying CloudWatch.
							var queryIdToMetricMap = new Dictionary<string, Amazon.CloudWatch.Model.Metric>(listMetricsResponse.Metrics.Count);

							foreach (var metric in listMetricsResponse.Metrics)
							{
								// The same ID is used in both requests, which lets the used value,
								// the size value and the listed metric be matched per disk
								// afterwards.
								var queryId = chart.ToString(CultureInfo.InvariantCulture);
								queryIdToMetricMap[queryId] = metric;

								// Get the metric for each disk/instance
								metricsRequest.AddQueryWithStat(queryId, CloudWatchConstants.SecondsInWeek, statistic: "Average", returnData: true)
									.SetMetric("CWAgent", metricName, metric.Dimensions);

								// To calculate the actual/used amount, the total disk size is subtracted
								// from the used amount. The total disk size is retrieved using a different
								// metric name, "disk_total" for Linux and "LogicalDisk Free Megabytes" for
								// Windows.
								var totalSizeMetricName = isLinux ? "disk_total" : "LogicalDisk Free Megabytes";

								// The size query copies the dimensions of the listed metric, so it
								// targets the same disk as the used query with that ID.
								sizeMetricRequest.AddQueryWithStat(queryId, CloudWatchConstants.SecondsInWeek, statistic: "Average", returnData: true)
									.SetMetric("CWAgent", totalSizeMetricName, metric.Dimensions);

								chart++;
							}

							// The two requests are sent one after the other; both must succeed,
							// because the conversion below needs both responses.
							var metricsResponse = await cloudWatchClient.GetMetricsAsync(metricsRequest, cancellationToken)
								.ConfigureAwait(false);
							Logger.Log(LogLevel.Debug, metricsResponse);

							var sizeMetricResponse = await cloudWatchClient.GetMetricsAsync(sizeMetricRequest, cancellationToken)
								.ConfigureAwait(false);
							Logger.Log(LogLevel.Debug, sizeMetricResponse);

							// Combined by query ID through queryIdToMetricMap, yielding one
							// used-percent entry per listed disk.
							var usedPercentMetrics = metricsResponse
								.ConvertDiskUsedMetrics(sizeMetricResponse, isLinux, queryIdToMetricMap)
								.ToArray();

							instance.SetDiskUsedPercentMetrics(usedPercentMetrics);
						}
					}
				},
				ex =>
				{
					ex.AddData("instanceId", instance.InstanceId);
				});
		}

		/// <summary>
		/// Lists the region's Auto Scaling groups, adds their count to the progress total and
		/// converts each one; when performance data is on, desired-capacity statistics are read
		/// only for groups that have that metric enabled.
		/// </summary>
		private async Task<AutoScalingGroup[]> GetAutoScalingGroupsAsync(
			IEc2Client ec2Client,
			RegionEndpoint region,
			List<Ec2Instance> newInstances,
			StatusState statusState,
			ProgressAwsRegionState progressState,
			IProgress<ProgressAwsRegionState> regionProgress,
			CancellationToken cancellationToken)
		{
			Guard.ArgumentIsNotNull(region, nameof(region));
			Guard.ArgumentIsNotNull(statusState, nameof(statusState));
			Guard.ArgumentIsNotNull(ec2Client, nameof(ec2Client));
			Guard.ArgumentIsNotNull(newInstances, nameof(newInstances));
			Guard.ArgumentIsNotNull(progressState, nameof(progressState));
			Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

			var autoScalingGroups = new List<AutoScalingGroup>();

			await HandleExceptionAsync(
				region,
				statusState,
				StatusType.Warning,
				async () =>
				{
					var response = await ec2Client.DescribeAutoScalingGroupsAsync(cancellationToken)
						.ConfigureAwait(false);
					Logger.Log(LogLevel.Debug, response);

					// Total grows before any group is reported, so the progress ratio never goes
					// above one while the groups are processed.
					progressState.Total += response.AutoScalingGroups.Count;

					foreach (var group in response.AutoScalingGroups)
					{
						cancellationToken.ThrowIfCancellationRequested();

						var newAutoScalingGroup = group.Convert(region);
						autoScalingGroups.Add(newAutoScalingGroup);

						if (this.Config.QueryPerformanceData)
						{
							// Only a group with GroupDesiredCapacity in its enabled metrics is
							// queried.
							if (group.EnabledMetrics.Exists(m => m.Metric == "GroupDesiredCapacity"))
							{
								// Nested wrapper so a failed statistics call is tagged with that
								// group's name and the loop continues with the next group.
								await HandleExceptionAsync(
									region,
									statusState,
									StatusType.Warning,
									async () =>
									{
										var stats = await GetPerformanceStatsAsync(
											region,
											"AWS/AutoScaling",
											"GroupDesiredCapacity",
											"AutoScalingGroupName",
											newAutoScalingGroup.Name,
											false,
											cancellationToken)
											.ConfigureAwait(false);

										newAutoScalingGroup.Statistics.Set(stats);
									},
									ex =>
									{
										ex.AddData("autoScalingGroupName", group.AutoScalingGroupName);
									})
									.ConfigureAwait(false);
							}
						}

						// Reported for every group, whether or not statistics were requested.
						regionProgress.Report(progressState.IncrementCompleted());
					}
				})
				.ConfigureAwait(false);

			return autoScalingGroups.ToArray();
		}

		/// <summary>
		/// Lists the region's classic load balancers, adds their count to the progress total and
		/// converts each; request and processed-byte statistics are added per balancer when
		/// performance data is on.
		/// </summary>
		private async Task<LoadBalancerV1[]> GetLoadBalancersV1Async(
			IEc2Client ec2Client,
			RegionEndpoint region,
			List<Ec2Instance> newInstances,
			StatusState statusState,
			ProgressAwsRegionState progressState,
			IProgress<ProgressAwsRegionState> regionProgress,
			CancellationToken cancellationToken)
		{
			Guard.ArgumentIsNotNull(region, nameof(region));
			Guard.ArgumentIsNotNull(statusState, nameof(statusState));
			Guard.ArgumentIsNotNull(ec2Client, nameof(ec2Client));
			Guard.ArgumentIsNotNull(newInstances, nameof(newInstances));
			Guard.ArgumentIsNotNull(progressState, nameof(progressState));
			Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

			var loadBalancers = new List<LoadBalancerV1>();

			await HandleExceptionAsync(
				region,
				statusState,
				StatusType.Warning,
				async () =>
				{
					var response = await ec2Client.DescribeLoadBalancersV1Async(cancellationToken)
						.ConfigureAwait(false);
					Logger.Log(LogLevel.Debug, response);

					progressState.Total += response.LoadBalancerDescriptions.Count;

					foreach (var loadBalancer in response.LoadBalancerDescriptions)
					{
						cancellationToken.ThrowIfCancellationRequested();

						var newLoadBalancer = loadBalancer.Convert(region);

						loadBalancers.Add(newLoadBalancer);

						if (this.Config.QueryPerformanceData)
						{
							// Each balancer's statistics run in their own wrapper, tagged with its
							// name, so one failure does not stop the rest.
							await HandleExceptionAsync(
								region,
								statusState,
								StatusType.Warning,
								async () =>
								{
									var stats = await GetPerformanceStatsAsync(
										region,
										"AWS/ELB",
										new[]
										{
											"RequestCount",
											"EstimatedProcessedBytes"
										},
										"LoadBalancerName",
										newLoadBalancer.Name,
										false,
										cancellationToken)
										.ConfigureAwait(false);

									newLoadBalancer.Statistics.Set(stats);
								},
								ex =>
								{
									ex.AddData("loadBalancerName", loadBalancer.LoadBalancerName);
								})
								.ConfigureAwait(false);
						}

						regionProgress.Report(progressState.IncrementCompleted());
					}
				})
				.ConfigureAwait(false);

			return loadBalancers.ToArray();
		}

		/// <summary>
		/// Lists the region's current-generation load balancers and all target groups once, then
		/// for each balancer gathers the instance IDs behind its instance-type target groups before
		/// converting it and optionally adding metrics.
		/// </summary>
		private async Task<LoadBalancerV2[]> GetLoadBalancersV2Async(
			IEc2Client ec2Client,
			RegionEndpoint region,
			List<Ec2Instance> newInstances,
			StatusState statusState,
			ProgressAwsRegionState progressState,
			IProgress<ProgressAwsRegionState> regionProgress,
			CancellationToken cancellationToken)
		{
			Guard.ArgumentIsNotNull(ec2Client, nameof(ec2Client));
			Guard.ArgumentIsNotNull(newInstances, nameof(newInstances));
			Guard.ArgumentIsNotNull(progressState, nameof(progressState));
			Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

			var loadBalancers = new List<LoadBalancerV2>();

			await HandleExceptionAsync(
				region,
				statusState,
				StatusType.Warning,
				async () =>
				{
					var loadBalancersV2Response = await ec2Client.DescribeLoadBalancersV2Async(cancellationToken)
						.ConfigureAwait(false);
					Logger.Log(LogLevel.Debug, loadBalancersV2Response);

					progressState.Total += loadBalancersV2Response.LoadBalancers.Count;

					// Target groups are read once per region and filtered in memory for each
					// balancer, instead of one describe call per balancer.
					var targetGroupsResponse = await ec2Client.DescribeTargetGroupsAsync(cancellationToken)
						.ConfigureAwait(false);
					Logger.Log(LogLevel.Debug, targetGroupsResponse);

					foreach (var loadBalancer in loadBalancersV2Response.LoadBalancers)
					{
						cancellationToken.ThrowIfCancellationRequested();

						// Only target groups with Instance targets that list this balancer's ARN
						// are kept; IP or Lambda target groups add no instance IDs.
						var loadBalancerTargetGroups = targetGroupsResponse.TargetGroups
							.Where(tg => tg.TargetType == TargetTypeEnum.Instance && tg.LoadBalancerArns.Any(arn => arn == loadBalancer.LoadBalancerArn))
							.ToArray();

						var loadBalancerInstanceIds = new List<string>();
						var uniqueLoadBalancerInstanceIds = new List<string>();

						if (loadBalancerTargetGroups.Length > 0)
						{
							foreach (var loadBalancerTargetGroup in loadBalancerTargetGroups)
							{
								cancellationToken.ThrowIfCancellationRequested();

								// One health call is made per matching target group, so a balancer
								// with three such groups makes three calls.
								var targetHealthResponse = await ec2Client.DescribeTargetHealthAsync(loadBalancerTargetGroup.TargetGroupArn, cancellationToken)
									.ConfigureAwait(false);
								Logger.Log(LogLevel.Debug, targetHealthResponse);

								loadBalancerInstanceIds.AddRange(
									targetHealthResponse.TargetHealthDescriptions
										.Select(th => th.Target.Id));
							}

							// Get the distinct instance IDs from the list of instance IDs
							uniqueLoadBalancerInstanceIds.AddRange(loadBalancerInstanceIds
								.GroupBy(i => i)
								.Select(g => g.First()));
						}

						var newLoadBalancer = loadBalancer.Convert(loadBalancerTargetGroups, uniqueLoadBalancerInstanceIds, region);

						loadBalancers.Add(newLoadBalancer);

						if (this.Config.QueryPerformanceData)
						{
							await GetLoadBalancerV2MetricsAsync(region, newLoadBalancer, statusState, cancellationToken)
								.ConfigureAwait(false);
						}

						regionProgress.Report(progressState.IncrementCompleted());
					}
				})
				.ConfigureAwait(false);

			return loadBalancers.ToArray();
		}

		/// <summary>
		/// Adds CloudWatch statistics to one current-generation load balancer, using the ARN's
		/// trailing segments as the dimension value and choosing the metric namespace by its type.
		/// </summary>
		private Task GetLoadBalancerV2MetricsAsync(
			RegionEndpoint region, LoadBalancerV2 loadBalancer, StatusState statusState, CancellationToken cancellationToken)
		{
			return HandleExceptionAsync(
				region,
				statusState,
				StatusType.Warning,
				async () =>
				{
					// "LoadBalancer" dimension value looks like
					// app/example-lb/0123456789abcdef
					var dimensionValueMatch = Regex.Match(loadBalancer.Arn, @"[^/]+/[^/]+/[a-z0-9]+$");

					if (dimensionValueMatch.Success)
					{
						// Elastic Load Balancers are further categorized as either `network` or `application`.
						var dimensionValue = dimensionValueMatch.Value;

						// Only "network" and "application" are handled; any other type throws
						// inside the wrapper, so it is reported with the balancer's name and no
						// statistics are set.
						switch (loadBalancer.Type)
						{
							case "network":
								var nlbStats = await GetPerformanceStatsAsync(
									region,
									"AWS/NetworkELB",
									new[]
									{
										"ProcessedBytes",
									},
									"LoadBalancer",
									dimensionValue,
									false,
									cancellationToken)
									.ConfigureAwait(false);

								loadBalancer.SetNlbStats(nlbStats);
								break;
							case "application":
								var albStats = await GetPerformanceStatsAsync(
									region,
									"AWS/ApplicationELB",
									new[]
									{
										"NewConnectionCount",
										"ProcessedBytes",
										"RequestCount"
									},
									"LoadBalancer",
									dimensionValue,
									false,
									cancellationToken)
									.ConfigureAwait(false);

								loadBalancer.SetAlbStats(albStats);
								break;
							default:
								throw new InvalidOperationException($"Unknown load balancer type: {loadBalancer.Type}");
						}
					}
					else
					{
						// An ARN whose ending does not fit the pattern gives no usable dimension,
						// so the balancer's metrics are not queried.
						throw new CollectorException($"Could not retrieve dimension value from ARN: {loadBalancer.Arn}");
					}
				},
				ex =>
				{
					ex.AddData("loadBalancerName", loadBalancer.Name);
				});
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// The base dispose runs before the semaphore is released.
			base.Dispose(disposing);

			if (disposing)
			{
				// The null-conditional call and the null assignment make a second Dispose call a
				// no-op for the semaphore.
				_instanceTypesSemaphore?.Dispose();
				_instanceTypesSemaphore = null;
			}
		}
	}
}
