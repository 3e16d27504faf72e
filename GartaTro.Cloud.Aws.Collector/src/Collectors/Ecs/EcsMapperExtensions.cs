/*
 * Maps Amazon ECS describe responses from the AWS SDK into the collector's own Ecs model types.
 * Each response type has a public Convert entry point that returns an empty result when the
 * response or its payload list is null. For clusters, container instances, services and tasks the
 * result is a lazy sequence that checks the cancellation token as each item is produced. For task
 * definitions and capacity providers it checks the token once and builds the result eagerly.
 * Private overloads map single SDK objects and their nested lists, filling numeric fields with
 * zero when the source value is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Amazon;
using Amazon.ECS.Model;
using GartaTro.Cloud.Aws.Collector.Model.Ecs;
using KeyValuePair = Amazon.ECS.Model.KeyValuePair;

namespace GartaTro.Cloud.Aws.Collector.Collectors.Ecs
{
    /// <summary>
    /// Stateless extension methods. Overload resolution on the receiver type picks the right
    /// Convert for each SDK object, so the public methods and private helpers can share the name.
    /// </summary>
    internal static class EcsMapperExtensions
    {
        /// <summary>
        /// Select defers the work, so no cluster is mapped and no cancellation check runs until the
        /// caller enumerates the result. A cancelled token surfaces as OperationCanceledException
        /// during enumeration, and enumerating twice maps everything again.
        /// </summary>
        public static IEnumerable<EcsCluster> Convert(this DescribeClustersResponse response, RegionEndpoint region, CancellationToken cancellationToken)
        {
            // A null response or cluster list gives an empty list rather than an exception, so
            // callers can enumerate the result without checking it.
            if (response == null || response.Clusters == null)
            {
                return new List<EcsCluster>();
            }

            // The token is checked before each element. Cancellation stops the mapping between
            // clusters, never partway through one.
            return response.Clusters.Select(x =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return x.Convert();
            });
        }

        /// <summary>
        /// Copies identity, status and capacity-provider fields directly. The task and service
        /// counters come from the cluster's name/value statistics list.
        /// </summary>
        private static EcsCluster Convert(this Cluster cluster)
        {
            var submission = new EcsCluster
            {
                ClusterArn = cluster.ClusterArn,
                ClusterName = cluster.ClusterName,
                Status = cluster.Status,
                ContainerInstancesCount = cluster.RegisteredContainerInstancesCount,
                CapacityProviders = cluster.CapacityProviders
            };

            // When statistics are null or empty, every statistics-derived count keeps its default.
            if (cluster.Statistics != null && cluster.Statistics.Any())
            {
                // Each counter is found by key with a case-insensitive match. A missing or
                // unparsable entry yields 0, so a value of 0 does not show whether the key was
                // present.
                submission.RunningEc2TasksCount = GetIntValueByKeyName(cluster.Statistics, "runningEC2TasksCount");
                submission.RunningFargateTasksCount = GetIntValueByKeyName(cluster.Statistics, "RunningFargateTasksCount");
                submission.PendingEc2TasksCount = GetIntValueByKeyName(cluster.Statistics, "pendingEC2TasksCount");
                submission.PendingFargateTasksCount = GetIntValueByKeyName(cluster.Statistics, "pendingFargateTasksCount");
                submission.ActiveEc2ServicesCount = GetIntValueByKeyName(cluster.Statistics, "activeEC2ServiceCount");
                submission.ActiveFargateServicesCount = GetIntValueByKeyName(cluster.Statistics, "activeFargateServiceCount");
                submission.DrainingEc2ServicesCount = GetIntValueByKeyName(cluster.Statistics, "drainingEC2ServiceCount");
                submission.DrainingFargateServicesCount = GetIntValueByKeyName(cluster.Statistics, "drainingFargateServiceCount");
            }

            return submission;
        }      
        
        /// <summary>
        /// Lazy like the cluster overload. Container instances are mapped one by one while the
        /// sequence is enumerated, with a cancellation check before each.
        /// </summary>
        public static IEnumerable<EcsContainerInstance> Convert(this DescribeContainerInstancesResponse response, RegionEndpoint region, CancellationToken cancellationToken)
        {
            if (response == null || response.ContainerInstances == null)
            {
                return new List<EcsContainerInstance>();
            }

            return response.ContainerInstances.Select(x =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return x.Convert();
            });
        }

        /// <summary>
        /// Agent and Docker versions come from VersionInfo. CPU and memory figures come from the
        /// registered and remaining resource lists, matched by resource name.
        /// </summary>
        private static EcsContainerInstance Convert(this ContainerInstance containerInstance)
        {
            var submission = new EcsContainerInstance
            {
                ContainerInstanceArn = containerInstance.ContainerInstanceArn,
                Ec2InstanceId = containerInstance.Ec2InstanceId,
                Status = containerInstance.Status, 
                AgentConnected = containerInstance.AgentConnected,
                AgentVersion = containerInstance.VersionInfo.AgentVersion,
                DockerVersion = containerInstance.VersionInfo.DockerVersion,
                RunningTasksCount = containerInstance.RunningTasksCount,
                PendingTasksCount = containerInstance.PendingTasksCount,
                CapacityProviderName = containerInstance.CapacityProviderName
            };

            // Only the first resource named CPU or MEMORY, in any case, is used. Its IntegerValue
            // is widened to decimal, and 0 stands in for an absent resource.
            if (containerInstance.RegisteredResources != null && containerInstance.RegisteredResources.Any())
            {
                // The CPU-units and vCPU fields read the same resource and get the same number.
                // For example, a CPU resource with IntegerValue 2048 sets both to 2048.
                submission.RegisteredCpuUnits = (decimal) (containerInstance.RegisteredResources.FirstOrDefault(x => x.Name.Equals("CPU", StringComparison.OrdinalIgnoreCase))?.IntegerValue ?? 0);
                submission.RegisteredVCpu = (decimal)(containerInstance.RegisteredResources.FirstOrDefault(x => x.Name.Equals("CPU", StringComparison.OrdinalIgnoreCase))?.IntegerValue ?? 0);
                submission.RegisteredMemoryMb = (decimal)(containerInstance.RegisteredResources.FirstOrDefault(x => x.Name.Equals("MEMORY", StringComparison.OrdinalIgnoreCase))?.IntegerValue ?? 0);
            }
            // The remaining-resources block follows the same rules as the registered block. Its
            // fields stay at their defaults when the list is null or empty.
            if (containerInstance.RemainingResources != null && containerInstance.RemainingResources.Any())
            {
                submission.AvailableCpuUnits = (decimal) (containerInstance.RemainingResources.FirstOrDefault(x => x.Name.Equals("CPU", StringComparison.OrdinalIgnoreCase))?.IntegerValue ?? 0);
                submission.AvailableMemoryMb = (decimal) (containerInstance.RemainingResources.FirstOrDefault(x => x.Name.Equals("MEMORY", StringComparison.OrdinalIgnoreCase))?.IntegerValue ?? 0);
                submission.AvailableVCpu = (decimal) (containerInstance.RemainingResources.FirstOrDefault(x => x.Name.Equals("CPU", StringComparison.OrdinalIgnoreCase))?.IntegerValue ?? 0);
            }
            
            return submission;
        }        
        
        /// <summary>
        /// Lazy mapping of services with a per-item cancellation check. A null response or service
        /// list yields an empty list.
        /// </summary>
        public static IEnumerable<EcsService> Convert(this DescribeServicesResponse response, RegionEndpoint region, CancellationToken cancellationToken)
        {
            if (response == null || response.Services == null)
            {
                return new List<EcsService>();
            }

            return response.Services.Select(x =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return x.Convert();
            });
        }        
        
        /// <summary>
        /// Running and pending counts come from RunningCount and PendingCount. Both task-definition
        /// fields receive the same TaskDefinition string. When DeploymentConfiguration is null,
        /// both deployment percentages become 0.
        /// </summary>
        private static EcsService Convert(this Service service)
        {
            var submission = new EcsService
            {
                ServiceArn = service.ServiceArn,
                ServiceName = service.ServiceName,
                ClusterArn = service.ClusterArn,
                Status = service.Status,
                LaunchType = service.LaunchType,
                PlatformVersion = service.PlatformVersion,
                DesiredCount = service.DesiredCount,
                RunningTasksCount = service.RunningCount,
                PendingTasksCount = service.PendingCount,
                TaskDefinitionArn = service.TaskDefinition,
                TaskDefinitionName = service.TaskDefinition,
                DeploymentMaximumPercent = service.DeploymentConfiguration?.MaximumPercent ?? 0,
                DeploymentMinimumHealthyPercent = service.DeploymentConfiguration?.MinimumHealthyPercent ?? 0,
                EcsServiceCapacityProviderStrategyItems = service.CapacityProviderStrategy.Convert(),
                SchedulingStrategy = service.SchedulingStrategy
            };

            return submission;
        }

        /// <summary>
        /// Copies each strategy item's base, weight and provider name into a new list with the same
        /// order and count as the input.
        /// </summary>
        private static List<EcsServiceCapacityProviderStrategyItem> Convert(this List<CapacityProviderStrategyItem> capacityProviderStrategyItems)
        {
            var submission = new List<EcsServiceCapacityProviderStrategyItem>();

            foreach (var item in capacityProviderStrategyItems)
            {
                submission.Add(new EcsServiceCapacityProviderStrategyItem
                {
                    Base = item.Base,
                    Weight = item.Weight,
                    CapacityProvider = item.CapacityProvider
                });
            }

            return submission;
        }
        
        
        /// <summary>
        /// Lazy mapping of tasks with a cancellation check before each task.
        /// </summary>
        public static IEnumerable<EcsTask> Convert(this DescribeTasksResponse response, RegionEndpoint region, CancellationToken cancellationToken)
        {
            if (response == null || response.Tasks == null)
            {
                return new List<EcsTask>();
            }

            return response.Tasks.Select(x =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return x.Convert();
            });
        }     
        
        
        /// <summary>
        /// Copies task fields. Cluster and task-definition name fields receive the same ARN strings
        /// as their ARN counterparts, and null attachment or container lists become empty lists.
        /// </summary>
        private static EcsTask Convert(this Task task)
        {
            // Connectivity is an SDK constant object, so its Value string is taken, and null
            // connectivity gives null. Cpu is text: blank or whitespace gives 0, otherwise
            // decimal.Parse converts it, e.g. "256" becomes 256 for both CpuUnits and VCpu.
            var submission = new EcsTask
            {
                TaskArn = task.TaskArn,
                TaskPlatformVersion = task.PlatformVersion,
                LaunchType = task.LaunchType,
                TaskDefinitionArn = task.TaskDefinitionArn,
                TaskDefinitionName = task.TaskDefinitionArn,
                ClusterArn = task.ClusterArn,
                ClusterName = task.ClusterArn,
                ContainerInstanceArn = task.ContainerInstanceArn,
                CapacityProviderName = task.CapacityProviderName,
                TaskConnectivityStatus = task.Connectivity?.Value,
                AvailabilityZone = task.AvailabilityZone,
                CpuUnits = !string.IsNullOrWhiteSpace(task.Cpu) ? decimal.Parse(task.Cpu) : 0.0m,
                VCpu = !string.IsNullOrWhiteSpace(task.Cpu) ? decimal.Parse(task.Cpu) : 0.0m,
                MemoryMb = task.Memory,
                TaskDesiredStatus = task.DesiredStatus,
                TaskLastStatus = task.LastStatus,
                HealthStatus = task.HealthStatus,
                Attachments = task.Attachments != null ? task.Attachments.Convert() : new List<EcsTaskAttachment>(),
                Containers = task.Containers != null ? task.Containers.Convert() : new List<EcsTaskContainer>()
            };

            return submission;
        }

        /// <summary>
        /// Builds one EcsTaskAttachment per SDK attachment, in input order. Each gets a fresh
        /// details list, so an attachment without details still has an empty, non-null list.
        /// </summary>
        private static List<EcsTaskAttachment> Convert(this List<Attachment> attachments)
        {
            var submission = new List<EcsTaskAttachment>();

            foreach (var attachment in attachments)
            {
                var item = new EcsTaskAttachment
                {
                    Id = attachment.Id, 
                    Type = attachment.Type, 
                    Status = attachment.Status,
                    Details = new List<KeyValuePair<string, string>>()
                };

                // Details are flattened into name/value pairs in their original order. Duplicate
                // names are kept as separate entries.
                if (attachment.Details != null)
                {
                    foreach (var detail in attachment.Details)
                    {
                        // This generic KeyValuePair is the BCL struct. The non-generic alias
                        // declared above names the ECS SDK type, which is how both can be used in
                        // this file.
                        item.Details.Add(new KeyValuePair<string, string>(detail.Name, detail.Value));
                    }    
                }
                
                submission.Add(item);
            }

            return submission;
        }        
        
        /// <summary>
        /// Maps each container one-to-one, copying scalar fields directly.
        /// </summary>
        private static List<EcsTaskContainer> Convert(this List<Container> containers)
        {
            var submission = new List<EcsTaskContainer>();

            foreach (var container in containers)
            {
                var item = new EcsTaskContainer
                {
                    ContainerArn = container.ContainerArn, 
                    Cpu = container.Cpu, 
                    ExitCode = container.ExitCode, 
                    GpuIds = container.GpuIds, 
                    HealthStatus = container.HealthStatus,
                    Image = container.Image,
                    Name = container.Name,
                    ImageDigest = container.ImageDigest,
                    LastStatus = container.LastStatus,
                    Memory = container.Memory,
                    MemoryReservation = container.MemoryReservation,
                    Reason = container.Reason,
                    RuntimeId = container.RuntimeId,
                    TaskArn = container.TaskArn
                };

                // NetworkInterfaces is assigned only when the SDK list is non-null. Otherwise the
                // model keeps whatever default EcsTaskContainer gives it.
                if (container.NetworkInterfaces != null)
                {
                    item.NetworkInterfaces = new List<EcsTaskContainerNetworkInterface>();
                    foreach (var networkInterface in container.NetworkInterfaces)
                    {
                        var networkItem = new EcsTaskContainerNetworkInterface
                        {
                            AttachmentId = networkInterface.AttachmentId,
                            Ipv6Address = networkInterface.Ipv6Address,
                            PriviateIpv4Address = networkInterface.PrivateIpv4Address
                        };

                        item.NetworkInterfaces.Add(networkItem);
                    }    
                }
                
                submission.Add(item);
            }

            return submission;
        }        
        
        /// <summary>
        /// Returns a single object rather than a sequence. It checks cancellation once, up front,
        /// and a null response or definition yields a new, empty EcsTaskDefinition.
        /// </summary>
        public static EcsTaskDefinition Convert(this DescribeTaskDefinitionResponse response, CancellationToken cancellationToken)
        {
            // The token is checked before the null test, so a cancelled call throws even when
            // there is nothing to convert.
            cancellationToken.ThrowIfCancellationRequested();
            if (response == null || response.TaskDefinition == null)
            {
                return new EcsTaskDefinition();
            }

            return response.TaskDefinition.Convert();
        }

        /// <summary>
        /// Copies the definition's top-level fields and builds one container-definition entry per
        /// SDK container definition, in order.
        /// </summary>
        private static EcsTaskDefinition Convert(this TaskDefinition taskDefinition)
        {
            var submission = new EcsTaskDefinition
            {
                TaskDefinitionArn = taskDefinition.TaskDefinitionArn,
                Status = taskDefinition.Status,
                Family = taskDefinition.Family,
                TaskCpuUnits = taskDefinition.Cpu,
                TaskMemoryMb = taskDefinition.Memory,
                NetworkMode = taskDefinition.NetworkMode,
                Compatibilities = taskDefinition.Compatibilities,
                RequiresCompatibilities = taskDefinition.RequiresCompatibilities,
                ContainerDefinitions = new List<EcsTaskDefinitionContainerDefinition>()
            };

            // TryParse leaves vCpu at 0 when the Cpu text is null or not a number, and its return
            // value is ignored. For example, "512" gives 512, while null or "abc" gives 0.
            decimal.TryParse(submission.TaskCpuUnits, out var vCpu);
            submission.TaskVCpu = vCpu;

            if (taskDefinition.ContainerDefinitions != null)
            {
                foreach (var container in taskDefinition.ContainerDefinitions)
                {
                    var item = new EcsTaskDefinitionContainerDefinition
                    {
                        ContainerName = container.Name,
                        ContainerImage = container.Image,
                        ContainerCpuUnits = container.Cpu,
                        ContainerVCpu = container.Cpu,
                        ContainerMemoryMb = container.Memory,
                        ContainerMemoryReservationMb = container.MemoryReservation,
                        ContainerEssential = container.Essential
                    };

                    // Only the first port mapping is kept. A container with several mappings
                    // records just that one, and with none the port fields stay at their defaults.
                    var port = container.PortMappings.FirstOrDefault();
                    if (port != null)
                    {
                        item.ContainerPort = port.ContainerPort;
                        item.HostPort = port.HostPort;
                        item.ContainerPortProtocol = port.Protocol;
                    }

                    submission.ContainerDefinitions.Add(item);
                }
            }

            return submission;
        }

        /// <summary>
        /// Eager conversion after one cancellation check. A null response or provider list gives an
        /// empty list.
        /// </summary>
        public static List<EcsCapacityProvider> Convert(this DescribeCapacityProvidersResponse response, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (response == null || response.CapacityProviders == null)
            {
                return new List<EcsCapacityProvider>();
            }

            return response.CapacityProviders.Convert();
        }

        /// <summary>
        /// Public, so it can also be called directly on an SDK provider list. Each provider becomes
        /// one EcsCapacityProvider, in input order.
        /// </summary>
        public static List<EcsCapacityProvider> Convert(this List<CapacityProvider> capacityProviders)
        {
            var submission = new List<EcsCapacityProvider>();

            foreach (var capacityProvider in capacityProviders)
            {
                var item = new EcsCapacityProvider
                {
                    CapacityProviderArn = capacityProvider.CapacityProviderArn,
                    CapacityProviderName = capacityProvider.Name,
                    Status = capacityProvider.Status
                };

                // Auto Scaling group fields are set only for providers backed by a group. For
                // others they keep their model defaults.
                if (capacityProvider.AutoScalingGroupProvider != null)
                {
                    item.AutoScalingGroupArn = capacityProvider.AutoScalingGroupProvider.AutoScalingGroupArn;
                    item.ManagedScalingStatus = capacityProvider.AutoScalingGroupProvider.ManagedScaling?.Status;
                    // Missing ManagedScaling yields a null status, a target capacity of 0.0 and
                    // step sizes and warm-up period of 0, rather than nulls.
                    item.TargetCapacity = (decimal?) capacityProvider.AutoScalingGroupProvider.ManagedScaling?.TargetCapacity ?? 0.0m;
                    item.MinimumScalingStepSize = capacityProvider.AutoScalingGroupProvider.ManagedScaling?.MinimumScalingStepSize ?? 0;
                    item.MaximumScalingStepSize = capacityProvider.AutoScalingGroupProvider.ManagedScaling?.MaximumScalingStepSize ?? 0;
                    item.InstanceWarmUpPeriod = capacityProvider.AutoScalingGroupProvider.ManagedScaling?.InstanceWarmupPeriod ?? 0;
                    item.ManagedTerminationProtection = capacityProvider.AutoScalingGroupProvider.ManagedTerminationProtection;
                }
 
                submission.Add(item);
            }

            return submission;
        }        
        
        /// <summary>
        /// KeyValuePair here is the aliased ECS name/value type, not the generic BCL struct.
        /// </summary>
        private static int GetIntValueByKeyName(List<KeyValuePair> statistics, string name)
        {
            // The first entry whose name matches case-insensitively wins, and later duplicates are
            // ignored.
            var kvp = statistics.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (kvp != null && !string.IsNullOrWhiteSpace(kvp.Value))
            {
                // On failure TryParse sets count to 0, so "7" gives 7, while "7.5" or "abc" gives
                // 0, as does a missing or blank entry.
                int.TryParse(kvp.Value, out var count);
                return count;
            }

            return 0;
        }
    }
}
