// Stand-in for the AWSSDK.ECS package (not served here): the cluster, container instance, service, task,
// task definition and capacity provider listings over the JSON protocol; see StandInServiceClient.cs.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.ECS.Model;
using Amazon.Runtime;
using AwsSdkStandIn;

namespace Amazon.ECS
{
    public class AmazonECSClient : StandInServiceClient
    {
        private const string Target = "AmazonEC2ContainerServiceV20141113.";

        public AmazonECSClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
            : base(awsAccessKeyId, awsSecretAccessKey, region, "ecs")
        {
        }

        public Task<ListClustersResponse> ListClustersAsync(ListClustersRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<ListClustersResponse>(Target + "ListClusters", request, cancellationToken);

        public Task<DescribeClustersResponse> DescribeClustersAsync(DescribeClustersRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<DescribeClustersResponse>(Target + "DescribeClusters", request, cancellationToken);

        public Task<ListContainerInstancesResponse> ListContainerInstancesAsync(ListContainerInstancesRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<ListContainerInstancesResponse>(Target + "ListContainerInstances", request, cancellationToken);

        public Task<DescribeContainerInstancesResponse> DescribeContainerInstancesAsync(DescribeContainerInstancesRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<DescribeContainerInstancesResponse>(Target + "DescribeContainerInstances", request, cancellationToken);

        public Task<ListServicesResponse> ListServicesAsync(ListServicesRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<ListServicesResponse>(Target + "ListServices", request, cancellationToken);

        public Task<DescribeServicesResponse> DescribeServicesAsync(DescribeServicesRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<DescribeServicesResponse>(Target + "DescribeServices", request, cancellationToken);

        public Task<ListTasksResponse> ListTasksAsync(ListTasksRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<ListTasksResponse>(Target + "ListTasks", request, cancellationToken);

        public Task<DescribeTasksResponse> DescribeTasksAsync(DescribeTasksRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<DescribeTasksResponse>(Target + "DescribeTasks", request, cancellationToken);

        public Task<ListTaskDefinitionsResponse> ListTaskDefinitionsAsync(ListTaskDefinitionsRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<ListTaskDefinitionsResponse>(Target + "ListTaskDefinitions", request, cancellationToken);

        public Task<DescribeTaskDefinitionResponse> DescribeTaskDefinitionAsync(DescribeTaskDefinitionRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<DescribeTaskDefinitionResponse>(Target + "DescribeTaskDefinition", request, cancellationToken);

        public Task<DescribeCapacityProvidersResponse> DescribeCapacityProvidersAsync(DescribeCapacityProvidersRequest request, CancellationToken cancellationToken = default)
            => JsonAsync<DescribeCapacityProvidersResponse>(Target + "DescribeCapacityProviders", request, cancellationToken);
    }
}

namespace Amazon.ECS.Model
{
    public class ListClustersRequest { public string NextToken { get; set; } }

    public class ListClustersResponse
    {
        public List<string> ClusterArns { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeClustersRequest
    {
        public List<string> Clusters { get; set; } = new List<string>();
        public List<string> Include { get; set; } = new List<string>();
    }

    public class DescribeClustersResponse { public List<Cluster> Clusters { get; set; } = new List<Cluster>(); }

    public class Cluster
    {
        public string ClusterArn { get; set; }
        public string ClusterName { get; set; }
        public string Status { get; set; }
        public int RegisteredContainerInstancesCount { get; set; }
        public List<string> CapacityProviders { get; set; } = new List<string>();
        public List<KeyValuePair> Statistics { get; set; } = new List<KeyValuePair>();
    }

    public class KeyValuePair
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ListContainerInstancesRequest
    {
        public string Cluster { get; set; }
        public string NextToken { get; set; }
    }

    public class ListContainerInstancesResponse
    {
        public List<string> ContainerInstanceArns { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeContainerInstancesRequest
    {
        public string Cluster { get; set; }
        public List<string> ContainerInstances { get; set; } = new List<string>();
    }

    public class DescribeContainerInstancesResponse { public List<ContainerInstance> ContainerInstances { get; set; } = new List<ContainerInstance>(); }

    public class ContainerInstance
    {
        public string ContainerInstanceArn { get; set; }
        public string Ec2InstanceId { get; set; }
        public string Status { get; set; }
        public bool AgentConnected { get; set; }
        public VersionInfo VersionInfo { get; set; }
        public int RunningTasksCount { get; set; }
        public int PendingTasksCount { get; set; }
        public string CapacityProviderName { get; set; }
        public List<Resource> RegisteredResources { get; set; } = new List<Resource>();
        public List<Resource> RemainingResources { get; set; } = new List<Resource>();
    }

    public class VersionInfo
    {
        public string AgentVersion { get; set; }
        public string DockerVersion { get; set; }
    }

    public class Resource
    {
        public string Name { get; set; }
        public int IntegerValue { get; set; }
    }

    public class ListServicesRequest
    {
        public string Cluster { get; set; }
        public string NextToken { get; set; }
    }

    public class ListServicesResponse
    {
        public List<string> ServiceArns { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeServicesRequest
    {
        public string Cluster { get; set; }
        public List<string> Services { get; set; } = new List<string>();
    }

    public class DescribeServicesResponse { public List<Service> Services { get; set; } = new List<Service>(); }

    public class Service
    {
        public string ServiceArn { get; set; }
        public string ServiceName { get; set; }
        public string ClusterArn { get; set; }
        public string Status { get; set; }
        public string LaunchType { get; set; }
        public string PlatformVersion { get; set; }
        public int DesiredCount { get; set; }
        public int RunningCount { get; set; }
        public int PendingCount { get; set; }
        public string TaskDefinition { get; set; }
        public DeploymentConfiguration DeploymentConfiguration { get; set; }
        public List<CapacityProviderStrategyItem> CapacityProviderStrategy { get; set; } = new List<CapacityProviderStrategyItem>();
        public string SchedulingStrategy { get; set; }
    }

    public class DeploymentConfiguration
    {
        public int MaximumPercent { get; set; }
        public int MinimumHealthyPercent { get; set; }
    }

    public class CapacityProviderStrategyItem
    {
        public int Base { get; set; }
        public int Weight { get; set; }
        public string CapacityProvider { get; set; }
    }

    public class ListTasksRequest
    {
        public string Cluster { get; set; }
        public string NextToken { get; set; }
    }

    public class ListTasksResponse
    {
        public List<string> TaskArns { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeTasksRequest
    {
        public string Cluster { get; set; }
        public List<string> Tasks { get; set; } = new List<string>();
    }

    public class DescribeTasksResponse { public List<Task> Tasks { get; set; } = new List<Task>(); }

    public class Connectivity : ConstantClass
    {
        public Connectivity(string value) : base(value) { }
    }

    public class Task
    {
        public string TaskArn { get; set; }
        public string PlatformVersion { get; set; }
        public string LaunchType { get; set; }
        public string TaskDefinitionArn { get; set; }
        public string ClusterArn { get; set; }
        public string ContainerInstanceArn { get; set; }
        public string CapacityProviderName { get; set; }
        public Connectivity Connectivity { get; set; }
        public string AvailabilityZone { get; set; }
        public string Cpu { get; set; }
        public string Memory { get; set; }
        public string DesiredStatus { get; set; }
        public string LastStatus { get; set; }
        public string HealthStatus { get; set; }
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
        public List<Container> Containers { get; set; } = new List<Container>();
    }

    public class Attachment
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        public List<KeyValuePair> Details { get; set; } = new List<KeyValuePair>();
    }

    public class Container
    {
        public string ContainerArn { get; set; }
        public string TaskArn { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string ImageDigest { get; set; }
        public string RuntimeId { get; set; }
        public string LastStatus { get; set; }
        public int ExitCode { get; set; }
        public string Reason { get; set; }
        public string HealthStatus { get; set; }
        public string Cpu { get; set; }
        public string Memory { get; set; }
        public string MemoryReservation { get; set; }
        public List<string> GpuIds { get; set; } = new List<string>();
        public List<NetworkInterface> NetworkInterfaces { get; set; } = new List<NetworkInterface>();
    }

    public class NetworkInterface
    {
        public string AttachmentId { get; set; }
        public string PrivateIpv4Address { get; set; }
        public string Ipv6Address { get; set; }
    }

    public class ListTaskDefinitionsRequest
    {
        public string NextToken { get; set; }
        public string Status { get; set; }
    }

    public class ListTaskDefinitionsResponse
    {
        public List<string> TaskDefinitionArns { get; set; } = new List<string>();
        public string NextToken { get; set; }
    }

    public class DescribeTaskDefinitionRequest { public string TaskDefinition { get; set; } }

    public class DescribeTaskDefinitionResponse { public TaskDefinition TaskDefinition { get; set; } }

    public class TaskDefinition
    {
        public string TaskDefinitionArn { get; set; }
        public string Family { get; set; }
        public string Status { get; set; }
        public string Cpu { get; set; }
        public string Memory { get; set; }
        public string NetworkMode { get; set; }
        public List<string> Compatibilities { get; set; } = new List<string>();
        public List<string> RequiresCompatibilities { get; set; } = new List<string>();
        public List<ContainerDefinition> ContainerDefinitions { get; set; } = new List<ContainerDefinition>();
    }

    public class ContainerDefinition
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public int Cpu { get; set; }
        public int Memory { get; set; }
        public int MemoryReservation { get; set; }
        public bool Essential { get; set; }
        public List<PortMapping> PortMappings { get; set; } = new List<PortMapping>();
    }

    public class PortMapping
    {
        public int ContainerPort { get; set; }
        public int HostPort { get; set; }
        public string Protocol { get; set; }
    }

    public class DescribeCapacityProvidersRequest { public List<string> CapacityProviders { get; set; } = new List<string>(); }

    public class DescribeCapacityProvidersResponse { public List<CapacityProvider> CapacityProviders { get; set; } = new List<CapacityProvider>(); }

    public class CapacityProvider
    {
        public string CapacityProviderArn { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public AutoScalingGroupProvider AutoScalingGroupProvider { get; set; }
    }

    public class AutoScalingGroupProvider
    {
        public string AutoScalingGroupArn { get; set; }
        public ManagedScaling ManagedScaling { get; set; }
        public string ManagedTerminationProtection { get; set; }
    }

    public class ManagedScaling
    {
        public string Status { get; set; }
        public int TargetCapacity { get; set; }
        public int MinimumScalingStepSize { get; set; }
        public int MaximumScalingStepSize { get; set; }
        public int InstanceWarmupPeriod { get; set; }
    }
}
