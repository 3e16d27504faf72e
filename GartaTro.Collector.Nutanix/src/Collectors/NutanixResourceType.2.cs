/*
 * Defines the fixed set of Nutanix resource types as static ResourceType instances. Each instance
 * pairs a key with a readable description that appears in messages such as "Gathering Storage
 * Containers.". Because the constructor is private, these properties are the only source of
 * NutanixResourceType values, and collectors and results refer to them to identify what they hold.
 */
namespace GartaTro.Collector.Nutanix.Collectors
{
  using GartaTro.Collector.Nutanix.Utilities;

  public class NutanixResourceType : ResourceType
  {
    /// <summary>
    /// Private, so new resource types can only be added as further static properties here.
    /// </summary>
    private NutanixResourceType(string key, string description) : base(key, description) { }

    /// <summary>
    /// The first argument is the key and the second is the description used in progress and log
    /// text.
    /// </summary>
    public static ResourceType Cluster { get; } = new NutanixResourceType("Cluster", "Cluster");
    public static ResourceType Disks { get; } = new NutanixResourceType("Disks", "Disks");
    public static ResourceType Hosts { get; } = new NutanixResourceType("Hosts", "Hosts");
    public static ResourceType StorageContainers { get; } = new NutanixResourceType("StorageContainers", "Storage Containers");
    public static ResourceType Networks { get; } = new NutanixResourceType("Networks", "Networks");
    public static ResourceType Snapshots { get; } = new NutanixResourceType("Snapshots", "Snapshots");
    public static ResourceType VolumeGroups { get; } = new NutanixResourceType("VolumeGroups", "Volume Groups");
    public static ResourceType HA { get; } = new NutanixResourceType("HA", "HA");
    public static ResourceType DataAtRest { get; } = new NutanixResourceType("DataAtRest", "Data At Rest");
    /// <summary>
    /// The description's casing ("vStores") differs from the key, so only the description shows in
    /// progress messages.
    /// </summary>
    public static ResourceType VStores { get; } = new NutanixResourceType("VStores", "vStores");
    public static ResourceType VirtualMachines { get; } = new NutanixResourceType("VirtualMachines", "Virtual Machines");
    /// <summary>
    /// MainCollector runs this type only as a fallback when VirtualMachines comes back missing or
    /// empty.
    /// </summary>
    public static ResourceType HypervVms { get; } = new NutanixResourceType("HypervVms", "HyperV Vms");
    public static ResourceType VirtualDisks { get; } = new NutanixResourceType("VirtualDisks", "Virtual Disks");
    /// <summary>
    /// MainCollector runs this type only as a fallback when VirtualDisks comes back missing or
    /// empty.
    /// </summary>
    public static ResourceType HypervDisks { get; } = new NutanixResourceType("HypervDisks", "HyperV Disks");
    public static ResourceType ProtectionDomains { get; } = new NutanixResourceType("ProtectionDomains", "Protection Domains");
    public static ResourceType RemoteSites { get; } = new NutanixResourceType("RemoteSites", "Remote Sites");

  }
}
