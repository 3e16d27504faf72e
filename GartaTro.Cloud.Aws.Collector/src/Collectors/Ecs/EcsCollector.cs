/*
 * Gathers ECS clusters, task definitions and capacity providers per region and merges them into
 * one EcsResponse. InvokeAsync hands GetEcsResourcesByRegion to the base class's
 * GetItemsAcrossRegionsAsync, along with a merge step that flattens each region's tuple into the
 * response lists. Within a region, clusters are listed and described first. Only when at least one
 * cluster exists are its container instances, services and tasks attached, followed by task
 * definitions and capacity providers. The Set methods change the cluster objects in place after
 * GetClusters returns them, so the returned arrays already carry those child lists.
 */
namespace GartaTro.Cloud.Aws.Collector.Collectors.Ecs {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using GartaTro.Cloud.Aws.Collector;
	using GartaTro.Cloud.Aws.Collector.Clients;
	using GartaTro.Cloud.Aws.Collector.Clients.Ecs;
	using GartaTro.Cloud.Aws.Collector.Model.Ecs;
	using GartaTro.Cloud.Aws.Collector.Utilities;
	using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
	using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
	using GartaTro.Cloud.Aws.Collector.Utilities.Status;

	using Amazon;
	using Amazon.ECS.Model;
	using Task = System.Threading.Tasks.Task;

	[ExcludeFromCodeCoverage]
	public class EcsCollector : CollectorBase<EcsResponse> {
		public EcsCollector(Config config, ILogger logger, IAwsClientFactory clientFactory)
		: base(config, logger, clientFactory) {}

		public override ResourceGroup ResourceGroup {
			get { return AwsResourceGroup.Ecs; }
		}

		/// <summary>
		/// This method is not declared async, so the catch only sees exceptions thrown while the
		/// call is being built, such as the guard rejecting a null collectorProgress. Failures
		/// inside the returned task surface when that task is awaited.
		/// </summary>
		public override Task<EcsResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress, CancellationToken cancellationToken) {
			try {
				Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

				// The merge step captures this same status object, so the response is built around
				// the status that the base call was given.
				ResourceGroupStatus status = new ResourceGroupStatus(ResourceGroup, this.Config);

				return GetItemsAcrossRegionsAsync<(EcsCluster[], EcsTaskDefinition[], EcsCapacityProvider[]), EcsResponse>(
					GetEcsResourcesByRegion,
					result => {
						// Each list is flattened in the order of the per-region results. For
						// example, regions yielding 2 and 3 clusters give 5 Clusters entries, with
						// the first region's entries first.
						var response = new EcsResponse(status);
						response.Clusters.AddRange(result.SelectMany(x => x.Item1));
						response.TaskDefinitions.AddRange(result.SelectMany(x => x.Item2));
						response.CapacityProviders.AddRange(result.SelectMany(x => x.Item3));						

						return (response, response.TotalItems);
					},
					status,
					collectorProgress,
					cancellationToken);
			}
			catch(Exception ex) {
				// The bare throw rethrows the original exception with its stack trace, after it
				// has been logged at warning level.
				Logger.Log(LogLevel.Warning, ex);

				throw;
			}
		}

		private async Task<(EcsCluster[] clusters, EcsTaskDefinition[] taskDefinitions, EcsCapacityProvider[] capacityProviders)> GetEcsResourcesByRegion(RegionEndpoint region, StatusState statusState, IProgress<ProgressAwsRegionState> regionProgress, CancellationToken cancellationToken) {
			Guard.ArgumentIsNotNull(region, nameof(region));
			Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

			// These start as empty arrays so the tuple never holds null. If the delegate stops
			// partway, for example when SetClusters throws after clusters was assigned, the later
			// arrays stay empty.
			EcsCluster[] clusters = new EcsCluster[0];
			EcsTaskDefinition[] taskDefinitions = new EcsTaskDefinition[0];
			EcsCapacityProvider[] capacityProviders = new EcsCapacityProvider[0];

			await HandleExceptionAsync(
				region,
				statusState,
				StatusType.Error,
				async () => {
					using(LoggerScope loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceGroup.Description} for region {region.SystemName}")) {
						using(IEcsClient ecsClient = ClientFactory.CreateEcs(region)) {
							// GetClusters returns null when the list result or its ARN list is
							// null. Coalescing keeps clusters non-null for clusters.Length below.
							clusters = await GetClusters(ecsClient, region, cancellationToken) ?? new EcsCluster[0];

							// A region with no clusters makes no further calls and returns three
							// empty arrays.
							if(clusters != null && clusters.Any()) {
								// This fills the same cluster objects that are returned, so their
								// child lists are populated before the tuple is built.
								await SetClusters(ecsClient, clusters, region, cancellationToken);
								taskDefinitions = await GetTaskDefinitions(ecsClient, region, cancellationToken);
								capacityProviders = await GetCapacityProviders(ecsClient, clusters, cancellationToken);
							}

							// Success is set only after every awaited call in the delegate has
							// completed without throwing.
							statusState.SetStatus(StatusType.Success);
							// Only clusters are counted here, not task definitions or capacity
							// providers.
							loggerScope.Completed(clusters.Length);
						}
					}
				}).ConfigureAwait(false);

			return (clusters, taskDefinitions, capacityProviders);
		}

		/// <summary>
		/// Each ARN in the list result gets its own describe request, and the requests are awaited
		/// one after another. Three ARNs mean three sequential round trips, with the output kept in
		/// list order.
		/// </summary>
		private async Task<EcsTaskDefinition[]> GetTaskDefinitions(IEcsClient ecsClient, RegionEndpoint region, CancellationToken cancellationToken) {

			var ecsTaskDefResponse = new List<EcsTaskDefinition>();
			var listTaskDefinitionRequest = await ecsClient.ListTaskDefinitions(cancellationToken);

			if(listTaskDefinitionRequest != null && listTaskDefinitionRequest.TaskDefinitionArns != null) {
				foreach(var task in listTaskDefinitionRequest.TaskDefinitionArns) {
					var describeTaskDefinitionRequest = new DescribeTaskDefinitionRequest {
						TaskDefinition = task
					};
					var describeTaskDefinitionRequestResponse = await ecsClient.DescribeTaskDefinitions(describeTaskDefinitionRequest, cancellationToken);
					ecsTaskDefResponse.Add(describeTaskDefinitionRequestResponse.Convert(cancellationToken));
				}
			}
			return ecsTaskDefResponse.ToArray();
		}

		private async Task<EcsCapacityProvider[]> GetCapacityProviders(IEcsClient ecsClient, EcsCluster[] clusters, CancellationToken cancellationToken) {
			var allCapacityProviders = new List<EcsCapacityProvider>();

			// This makes one DescribeCapacityProviders call per cluster. Results are appended in
			// cluster order, each provider once.
			var seenCapacityProviders = new HashSet<string>();
			foreach(var cluster in clusters) {
				var capacityProvidersRequest = new DescribeCapacityProvidersRequest {
					CapacityProviders = cluster.CapacityProviders
				};
				var capacityProviders = await ecsClient.DescribeCapacityProviders(capacityProvidersRequest, cancellationToken);
				var ecsCapacityProviders = capacityProviders.Convert(cancellationToken);

				// HashSet.Add returns false for an ARN already seen, and AddRange enumerates at
				// once, so the set is updated before the next cluster is processed. For example,
				// clusters A with p1, p2 and B with p2, p3 yield p1, p2, p3.
				allCapacityProviders.AddRange(ecsCapacityProviders.Where(provider => seenCapacityProviders.Add(provider.CapacityProviderArn)));
			}
			return allCapacityProviders.ToArray();
		}

		/// <summary>
		/// All listed ARNs go into a single describe request with STATISTICS included. Null is
		/// returned instead of an empty array when the list result or its ARN list is null.
		/// </summary>
		private async Task<EcsCluster[]> GetClusters(IEcsClient ecsClient, RegionEndpoint region, CancellationToken cancellationToken) {
			var listClustersResult = await ecsClient.ListClusters(cancellationToken);

			if(listClustersResult != null && listClustersResult.ClusterArns != null) {
				var describeClustersRequest = new DescribeClustersRequest {
					Clusters = listClustersResult.ClusterArns,
					Include = new List<string> { "STATISTICS" }
				};

				var describeClustersResult = await ecsClient.DescribeClusters(describeClustersRequest, cancellationToken);

				return describeClustersResult.Convert(region, cancellationToken).ToArray();
			}

			return null;
		}

		private async Task SetClusters(IEcsClient ecsClient, EcsCluster[] clusters, RegionEndpoint region, CancellationToken cancellationToken) {
			// Clusters with a null or whitespace ARN are skipped, because each of the three
			// per-cluster calls is keyed by that ARN. For each remaining cluster the calls run
			// sequentially.
			foreach(var cluster in clusters) {
				if(!String.IsNullOrWhiteSpace(cluster.ClusterArn)) {
					await SetContainerInstancesForCluster(cluster, ecsClient, region, cancellationToken);
					await SetServicesForCluster(cluster, ecsClient, region, cancellationToken);
					await SetTasksForCluster(cluster, ecsClient, region, cancellationToken);
				}
			}
		}

		/// <summary>
		/// This lists container instance ARNs, then describes them and appends the converted
		/// instances to the cluster's own list. No describe request is made when the list is empty.
		/// </summary>
		private async Task SetContainerInstancesForCluster(EcsCluster cluster, IEcsClient ecsClient, RegionEndpoint region, CancellationToken cancellationToken) {
			var listContainerInstancesResult = await ecsClient.ListContainerInstancesForCluster(cluster.ClusterArn, cancellationToken);

			if(listContainerInstancesResult != null && listContainerInstancesResult.ContainerInstanceArns.Any()) {
				var describeContainerInstancesRequest = new DescribeContainerInstancesRequest {
					Cluster = cluster.ClusterArn,
					ContainerInstances = listContainerInstancesResult.ContainerInstanceArns
				};

				var describeContainerInstancesResult = await ecsClient.DescribeContainerInstancesForCluster(describeContainerInstancesRequest, cancellationToken);
				var containerInstances = describeContainerInstancesResult.Convert(region, cancellationToken);

				cluster.ContainerInstances.AddRange(containerInstances);
			}
		}

		/// <summary>
		/// Same list-then-describe pattern for services, appended to cluster.Services. An empty
		/// service list skips the describe call.
		/// </summary>
		private async Task SetServicesForCluster(EcsCluster cluster, IEcsClient ecsClient, RegionEndpoint region, CancellationToken cancellationToken) {
			var listServicesResult = await ecsClient.ListServicesForCluster(cluster.ClusterArn, cancellationToken);

			if(listServicesResult != null && listServicesResult.ServiceArns.Any()) {
				var describeServicesRequest = new DescribeServicesRequest {
					Cluster = cluster.ClusterArn,
					Services = listServicesResult.ServiceArns
				};

				var describeServicesResult = await ecsClient.DescribeServicesForCluster(describeServicesRequest, cancellationToken);
				var services = describeServicesResult.Convert(region, cancellationToken);

				cluster.Services.AddRange(services);
			}
		}

		/// <summary>
		/// Same pattern for tasks, appended to cluster.Tasks. A cluster with no task ARNs gets no
		/// describe request.
		/// </summary>
		private async Task SetTasksForCluster(EcsCluster cluster, IEcsClient ecsClient, RegionEndpoint region, CancellationToken cancellationToken) {
			var listTasksResult = await ecsClient.ListTasksForCluster(cluster.ClusterArn, cancellationToken);

			if(listTasksResult != null && listTasksResult.TaskArns.Any()) {
				var describeTasksRequest = new DescribeTasksRequest {
					Cluster = cluster.ClusterArn,
					Tasks = listTasksResult.TaskArns
				};

				var describeTasksResult = await ecsClient.DescribeTasksForCluster(describeTasksRequest, cancellationToken);
				var tasks = describeTasksResult.Convert(region, cancellationToken);

				cluster.Tasks.AddRange(tasks);
			}
		}
	}
}
