/*
 * Gathers EKS clusters from each region, along with each cluster's Fargate profiles, node groups
 * and add-ons. InvokeAsync gives the base class's GetItemsAcrossRegionsAsync two things: a
 * per-region callback, GetEksResourcesByRegionAsync, and a combiner that merges the per-region
 * lists into one EksResponse. Within a region, cluster names are listed and each cluster is
 * described and converted. The three helpers then each list names for that cluster and describe
 * them one at a time. Every call is awaited in turn, so a region with many clusters makes many
 * sequential requests. At each level, a null response means the item is skipped or an empty list
 * is used.
 */
using Amazon;
using Amazon.EKS.Model;
using GartaTro.Cloud.Aws.Collector.Clients;
using GartaTro.Cloud.Aws.Collector.Clients.Eks;
using GartaTro.Cloud.Aws.Collector.Model;
using GartaTro.Cloud.Aws.Collector.Model.Eks;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;
using GartaTro.Cloud.Aws.Collector.Utilities.Progress;
using GartaTro.Cloud.Aws.Collector.Utilities.Status;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Eks
{
    public class EksCollector : CollectorBase<EksResponse>
    {
        public EksCollector(Config config,
                            ILogger logger,
                            IAwsClientFactory clientFactory) : base(config, logger, clientFactory) { }

        public override ResourceGroup ResourceGroup => AwsResourceGroup.Eks;

        /// <summary>
        /// This method is not async and returns the base task directly. The catch block therefore
        /// only sees exceptions thrown before that task is returned, such as the null guard, and
        /// not faults that occur while the task runs.
        /// </summary>
        public override Task<EksResponse> InvokeAsync(IProgress<ProgressCollectorState> collectorProgress,
                                                    CancellationToken cancellationToken)
        {
            try
            {
                Guard.ArgumentIsNotNull(collectorProgress, nameof(collectorProgress));

                ResourceGroupStatus status = new ResourceGroupStatus(ResourceGroup, Config);

                // The combiner flattens the per-region lists in array order. Regions returning [a,
                // b] and [c] give Clusters [a, b, c]. It returns the response paired with its
                // TotalItems value.
                return base.GetItemsAcrossRegionsAsync<List<EksCluster>, EksResponse>(this.GetEksResourcesByRegionAsync,
                                                                     (List<EksCluster>[] result)  =>
                                                                     {
                                                                         EksResponse response = new EksResponse(status);

                                                                         response.Clusters.AddRange(result.SelectMany(r => r));
                                                                         return (response, response.TotalItems);
                                                                     },
                                                                     status,
                                                                     collectorProgress,
                                                                     cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Warning, ex);
                throw;
            }
        }

        #region Helper Methods

        /// <summary>
        /// The clusters list is captured by the delegate and returned as is, so clusters added
        /// before an exception remain in it.
        /// </summary>
        private async Task<List<EksCluster>> GetEksResourcesByRegionAsync(RegionEndpoint region, StatusState statusState, IProgress<ProgressAwsRegionState> regionProgress, CancellationToken cancellationToken)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));
            Guard.ArgumentIsNotNull(regionProgress, nameof(regionProgress));

            List<EksCluster> clusters = new List<EksCluster>();
            // Failures from listing, describing or any of the three helpers reach
            // HandleExceptionAsync as an Error for this region.
            await HandleExceptionAsync(region, statusState, StatusType.Error, async () =>
            {
                using (LoggerScope loggerScope = new LoggerScope(Logger, LogLevel.Info, $"Collecting {ResourceGroup.Description} for region {region.SystemName}"))
                using (var eksClient = ClientFactory.CreateEks(region))
                {
                    var clustersList = await eksClient.ListClustersAsync(cancellationToken).ConfigureAwait(false);

                    // A null or empty name list skips straight to Success, and the scope completes
                    // with a count of 0.
                    if (clustersList?.Clusters != null && clustersList.Clusters.Count > 0)
                    {
                        Logger.Log(LogLevel.Debug, clustersList);
                        foreach (string clusterName in clustersList.Clusters)
                        {
                            // Cancellation is checked once per cluster. Inside the helpers, the
                            // token is only passed on to the client calls.
                            cancellationToken.ThrowIfCancellationRequested();

                            var clusterDescription = await eksClient.DescribeClusterAsync(clusterName, cancellationToken).ConfigureAwait(false);

                            // A cluster whose description comes back null is skipped without
                            // affecting the others.
                            if (clusterDescription?.Cluster != null)
                            {
                                EksCluster newCluster = clusterDescription.Cluster.Convert(cancellationToken);

                                // get and add fargate profiles
                                newCluster.FargateProfiles.AddRange(await GetFargateProfilesAsync(eksClient, clusterName, cancellationToken));

                                // get and add node groups
                                newCluster.NodeGroups.AddRange(await GetNodeGroupsAsync(eksClient, clusterName, cancellationToken));

                                // get and add eks addons
                                newCluster.Addons.AddRange(await GetAddonsAsync(eksClient, clusterName, cancellationToken));

                                // A cluster is added only after all three helpers return. If one
                                // throws, this cluster is left out and the loop ends.
                                clusters.Add(newCluster);
                            }
                        }
                    }

                    // Reached only when the whole loop finishes, so a partial region never reports
                    // Success.
                    statusState.SetStatus(StatusType.Success);
                    loggerScope.Completed(clusters.Count);
                }
            }).ConfigureAwait(false);

            return clusters;
        }

        /// <summary>
        /// Retrieves EKS fargate profiles
        /// </summary>
        /// <param name="eksClient">EKs client</param>
        /// <param name="clusterName">Cluster name</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of EKS fargate profiles</returns>
        private async Task<List<EksFargateProfile>> GetFargateProfilesAsync(IEksClient eksClient, string clusterName, CancellationToken cancellationToken)
        {
            // Returns an empty list when there is nothing to list. Otherwise it makes one list
            // call plus one describe call per profile name.
            List<EksFargateProfile> newEksFargateProfiles = new List<EksFargateProfile>();

            // The list call is awaited before its response is read.
            Task<ListFargateProfilesResponse> clusterFargateProfilesTask = eksClient.ListFargateProfilesAsync(clusterName, cancellationToken);
            // A null task is treated the same as a null response, so no await is attempted on it.
            ListFargateProfilesResponse clusterFargateProfilesResult = clusterFargateProfilesTask == null ? null : await clusterFargateProfilesTask.ConfigureAwait(false);
            
            if (clusterFargateProfilesResult == null)
            {
                return newEksFargateProfiles;
            }

            Logger.Log(LogLevel.Debug, clusterFargateProfilesResult);

            // Select is deferred, so each describe request is built only as the foreach below
            // reaches its name.
            IEnumerable<DescribeFargateProfileRequest> clusterFargateProfilesList = clusterFargateProfilesResult.FargateProfileNames.Select(fargateProfile =>
                new DescribeFargateProfileRequest()
                {
                    ClusterName = clusterName,
                    FargateProfileName = fargateProfile
                });


            foreach (DescribeFargateProfileRequest clusterFargateProfile in clusterFargateProfilesList)
            {
                // Describe calls run one at a time. Three profile names mean three sequential
                // requests after the list call.
                var fargateProfileResult = await eksClient.DescribeFargateProfileAsync(clusterFargateProfile, cancellationToken).ConfigureAwait(false);

                // Profiles whose description comes back null are left out, so the result can be
                // shorter than the name list.
                if (fargateProfileResult?.FargateProfile != null)
                {
                    newEksFargateProfiles.Add(fargateProfileResult.FargateProfile.Convert(cancellationToken));
                }
            }

            return newEksFargateProfiles;
        }

        /// <summary>
        /// Retrieves the EKS node groups
        /// </summary>
        /// <param name="eksClient">EKS client</param>
        /// <param name="clusterName">Cluster name</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of EKS Node Groups</returns>
        private async Task<List<NodeGroup>> GetNodeGroupsAsync(IEksClient eksClient, string clusterName, CancellationToken cancellationToken)
        {
            // The flow matches the Fargate helper: list the node group names, describe each one in
            // turn, and convert the non-null results.
            List<NodeGroup> newEksNodeGroups = new List<NodeGroup>();

            // The list call is awaited; a null task is treated like a null response.
            Task<ListNodegroupsResponse> clusterNodeGroupsTask = eksClient.ListNodeGroupsAsync(clusterName, cancellationToken);
            ListNodegroupsResponse clusterNodeGroupsResult = clusterNodeGroupsTask == null ? null : await clusterNodeGroupsTask.ConfigureAwait(false);

            if (clusterNodeGroupsResult == null)
            {
                return newEksNodeGroups;
            }

            Logger.Log(LogLevel.Debug, clusterNodeGroupsResult);

            // Each node group name becomes a request for this cluster, built lazily as the loop
            // enumerates.
            IEnumerable<DescribeNodegroupRequest> clusterNodeGroupsList = clusterNodeGroupsResult.Nodegroups.Select(nodeGroup =>
                new DescribeNodegroupRequest()
                {
                    ClusterName = clusterName,
                    NodegroupName = nodeGroup
                });


            foreach (DescribeNodegroupRequest clusterNodeGroup in clusterNodeGroupsList)
            {
                // Node groups are described sequentially. With N names, this helper makes N + 1
                // client calls.
                var nodeGroupResult = await eksClient.DescribeNodeGroupAsync(clusterNodeGroup, cancellationToken).ConfigureAwait(false);

                // A null describe result drops that node group without raising an error.
                if (nodeGroupResult?.Nodegroup != null)
                {
                    newEksNodeGroups.Add(nodeGroupResult.Nodegroup.Convert(cancellationToken));
                }
            }

            return newEksNodeGroups;
        }

        /// <summary>
        /// Retrieves the EKS Addons
        /// </summary>
        /// <param name="eksClient">EKS client</param>
        /// <param name="clusterName">Cluster name</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of EKS Addons</returns>
        private async Task<List<EksAddon>> GetAddonsAsync(IEksClient eksClient, string clusterName, CancellationToken cancellationToken)
        {
            // This helper follows the same list-then-describe pattern, applied to the cluster's
            // add-ons.
            List<EksAddon> newAddons = new List<EksAddon>();

            // The list call is awaited. A null task or
            // response gives an empty list.
            Task<ListAddonsResponse> addonsTask = eksClient.ListAddonsAsync(clusterName, cancellationToken);
            ListAddonsResponse addonsResult = addonsTask == null ? null : await addonsTask.ConfigureAwait(false);

            if (addonsResult == null)
            {
                return newAddons;
            }

            Logger.Log(LogLevel.Debug, addonsResult);

            // Each listed add-on name is wrapped in a describe request scoped to this cluster.
            IEnumerable<DescribeAddonRequest> addonsList = addonsResult.Addons.Select(nodeGroup =>
                new DescribeAddonRequest()
                {
                    ClusterName = clusterName,
                    AddonName = nodeGroup
                });


            foreach (DescribeAddonRequest addon in addonsList)
            {
                // Add-ons are described one after another, and each describe call gets the same
                // cancellation token.
                var addonResult = await eksClient.DescribeAddonAsync(addon, cancellationToken).ConfigureAwait(false);

                // Add-ons whose describe result is null are skipped, so only described add-ons are
                // converted.
                if (addonResult?.Addon != null)
                {
                    newAddons.Add(addonResult.Addon.Convert(cancellationToken));
                }
            }
            // The returned list keeps the order of the names from the list call, minus any that
            // were skipped.
            return newAddons;
        }
        #endregion
    }
}
