/*
 * Models virtual machine data read over WMI. WmiVmInformation groups the hosting systems, the
 * virtual machines and per-VM storage records. Each WmiVirtualmachine carries its own state fields
 * plus four detail arrays whose element types match the four arrays of WmiVmstorage. Storage data
 * can therefore sit on the VM or in the separate VmStorage list. Numeric state fields hold raw
 * codes and timestamps stay raw strings, and nothing here parses or validates them.
 */
namespace GartaTro.AssetType.Wmi.DataModel
{
    public class WmiVirtualmachine
    {
        public string Caption { get; set; }
        public string CreationClassName { get; set; }
        public string Description { get; set; }
        public string ElementName { get; set; }
        public int EnabledDefault { get; set; }
        public int EnabledState { get; set; }
        public int EnhancedSessionModeState { get; set; }
        public int FailedOverReplicationType { get; set; }
        public int HealthState { get; set; }
        public int HwThreadsPerCoreRealized { get; set; }
        public string InstallDate { get; set; }
        public string LastApplicationConsistentReplicationTime { get; set; }
        public string LastReplicationTime { get; set; }
        public int LastReplicationType { get; set; }
        public string Name { get; set; }
        public int NumberOfNumaNodes { get; set; }
        /// <summary>
        /// This is a long because an int overflows after 2,147,483,647 ms, about 24.8 days of run
        /// time.
        /// </summary>
        public long OnTimeInMilliseconds { get; set; }
        public int[] OperationalStatus { get; set; }
        public int ProcessID { get; set; }
        public int ReplicationHealth { get; set; }
        public int ReplicationMode { get; set; }
        public int ReplicationState { get; set; }
        public int RequestedState { get; set; }
        public int ResetCapability { get; set; }
        public string Status { get; set; }
        public string[] StatusDescriptions { get; set; }
        public string TimeOfLastConfigurationChange { get; set; }
        public string TimeOfLastStateChange { get; set; }
        /// <summary>
        /// This VM's storage detail (the same data as its <see cref="WmiVmstorage"/> entry).
        /// </summary>
        public WmiVmstorageSummary[] Summary { get; set; }
        public WmiVmstorageVirtualSystemData[] VirtualSystem { get; set; }
        public VmLogicalDisk[] LogicalDiskInfo { get; set; }
        public VirtualHardDiskState[] StorageState { get; set; }
    }

    /// <summary>
    /// Host-side counterpart of WmiVirtualmachine with only the shared identity and state fields,
    /// and none of the replication, session or storage ones.
    /// </summary>
    public class WmiVmHostingComputerSystem
    {
        public string Caption { get; set; }
        public string CreationClassName { get; set; }
        public string Description { get; set; }
        public string ElementName { get; set; }
        public int EnabledDefault { get; set; }
        public int EnabledState { get; set; }
        public int HealthState { get; set; }
        public string Name { get; set; }
        public int NumberOfNumaNodes { get; set; }
        public int[] OperationalStatus { get; set; }
        public int RequestedState { get; set; }
        public int ResetCapability { get; set; }
        public string Status { get; set; }
        public string[] StatusDescriptions { get; set; }
    }

    /// <summary>
    /// None of these arrays is initialised here, so each stays null until it is assigned.
    /// </summary>
    public class WmiVmInformation
    {
        public WmiVmHostingComputerSystem[] HostingComputerSystems { get; set; }
        public WmiVirtualmachine[] VirtualMachines { get; set; }
        public WmiVmstorage[] VmStorage { get; set; }
    }

    /// <summary>
    /// Storage record for one VM, with the same four detail arrays as WmiVirtualmachine. Its
    /// property names are lower-case, so default JSON serialisation writes them under different
    /// names from the matching WmiVirtualmachine properties.
    /// </summary>
    public class WmiVmstorage
    {
        public WmiVmstorageSummary[] summary { get; set; }
        public WmiVmstorageVirtualSystemData[] virtualSystemData { get; set; }
        public VmLogicalDisk[] logicalDiskInfo { get; set; }
        public VirtualHardDiskState[] storageState { get; set; }
    }

    /// <summary>
    /// Per-VM summary row: identity, guest OS text, memory figures and processor count.
    /// ProcessorLoadHistory is an int array rather than a single reading.
    /// </summary>
    public class WmiVmstorageSummary
    {
        public string ElementName { get; set; }
        public int EnabledState { get; set; }
        public string GuestOperatingSystem { get; set; }
        public string InstanceID { get; set; }
        public int MemoryAvailable { get; set; }
        public int MemoryUsage { get; set; }
        public string Name { get; set; }
        public int NumberOfProcessors { get; set; }
        public int[] ProcessorLoadHistory { get; set; }
    }
}
