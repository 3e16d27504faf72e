/*
 * Defines the fixed set of resource kinds the collectors report, each made of a key and a readable
 * description. The descriptions appear in log and error text built by the collectors, such as
 * "Collecting Volume Groups."
 */
using GartaTro.Collector.Nutanix.Utilities;

namespace GartaTro.Collector.Nutanix.Collectors
{
    public class NutanixResourceType : ResourceType
    {
        /// <summary>
        /// The constructor is private, so the static properties below are the only instances;
        /// MainCollector matches collectors and results by comparing against them with ==.
        /// </summary>
        private NutanixResourceType(string key, string description) : base(key, description)
        { }

        /// <summary>
        /// Keys are the property names as strings, some written with nameof; only the descriptions
        /// contain spaces.
        /// </summary>
        public static ResourceType Cluster { get; } = new NutanixResourceType(nameof(Cluster), "Cluster");
        public static ResourceType Disks { get; } = new NutanixResourceType("Disks", "Disks");
        public static ResourceType PhysicalDisks { get; } = new NutanixResourceType("PhysicalDisks", "Physical Disks");
        public static ResourceType Hosts { get; } = new NutanixResourceType(nameof(Hosts), nameof(Hosts));
        public static ResourceType StorageContainers { get; } = new NutanixResourceType("StorageContainers", "Storage Containers");
        public static ResourceType Networks { get; } = new NutanixResourceType(nameof(Networks), nameof(Networks));
        public static ResourceType Snapshots { get; } = new NutanixResourceType(nameof(Snapshots), nameof(Snapshots));

        public static ResourceType VolumeGroups { get; } = new NutanixResourceType("VolumeGroups", "Volume Groups");

        public static ResourceType HA { get; } = new NutanixResourceType("HA", "HA");

        public static ResourceType DataAtRest { get; } = new NutanixResourceType("DataAtRest", "Data At Rest");

        public static ResourceType VStores { get; } = new NutanixResourceType("VStores", "vStores");

        public static ResourceType VirtualMachines { get; } = new NutanixResourceType("VirtualMachines", "Virtual Machines");

        /// <summary>
        /// HypervVms and HypervDisks are the fallback kinds that MainCollector runs on its non-V4
        /// path, and only when the VirtualMachines or VirtualDisks result is missing or has no
        /// items.
        /// </summary>
        public static ResourceType HypervVms { get; } = new NutanixResourceType("HypervVms", "HyperV Vms");

        public static ResourceType VirtualDisks { get; } = new NutanixResourceType("VirtualDisks", "Virtual Disks");

        public static ResourceType HypervDisks { get; } = new NutanixResourceType("HypervDisks", "HyperV Disks");

        public static ResourceType ProtectionDomains { get; } = new NutanixResourceType("ProtectionDomains", "Protection Domains");

        public static ResourceType RemoteSites { get; } = new NutanixResourceType("RemoteSites", "Remote Sites");

        public static ResourceType RecoveryPoints { get; } = new NutanixResourceType("RecoveryPoints", "Recovery Points");
    }
}
