using GartaTro.Cloud.Azure.Collector.Utilities;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    /// <summary>
    /// The kinds the collectors gather; the keys are the names the inventory reader expects.
    /// </summary>
    public static class AzureResourceGroup
    {
        public static readonly ResourceGroup VirtualMachines = new ResourceGroup("VirtualMachines", "Virtual machines");
        public static readonly ResourceGroup Disks = new ResourceGroup("Disks", "Managed disks");
        public static readonly ResourceGroup LoadBalancers = new ResourceGroup("LoadBalancers", "Load balancers");
        public static readonly ResourceGroup StorageAccounts = new ResourceGroup("StorageAccounts", "Storage accounts");
        public static readonly ResourceGroup VirtualNetworks = new ResourceGroup("VirtualNetworks", "Virtual networks");
        public static readonly ResourceGroup VirtualMachineScaleSets = new ResourceGroup("VirtualMachineScaleSets", "Virtual machine scale sets");
        public static readonly ResourceGroup AvailabilitySets = new ResourceGroup("AvailabilitySets", "Availability sets");
        public static readonly ResourceGroup NetworkInterfaces = new ResourceGroup("NetworkInterfaces", "Network interfaces");
        public static readonly ResourceGroup PublicIPAddresses = new ResourceGroup("PublicIPAddresses", "Public IP addresses");
        public static readonly ResourceGroup Databases = new ResourceGroup("Databases", "SQL servers and databases");
        public static readonly ResourceGroup Kubernetes = new ResourceGroup("Kubernetes", "Kubernetes clusters");
        public static readonly ResourceGroup Registries = new ResourceGroup("Registries", "Container registries");
        public static readonly ResourceGroup ContainerGroups = new ResourceGroup("ContainerGroups", "Container groups");
        public static readonly ResourceGroup Websites = new ResourceGroup("Websites", "Web and function apps");
    }
}
