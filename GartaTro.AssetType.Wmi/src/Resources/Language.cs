/*
 * The strongly-typed string table of the WMI asset type, read from Language.resx, whose texts are
 * the plainest form of each key.
 */
namespace GartaTro.AssetType.Wmi.Resources
{
    internal class Language
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("GartaTro.AssetType.Wmi.Resources.Language", typeof(Language).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Collecting installed applications.
        /// </summary>
        internal static string Collecting_AppsInstalled => ResourceManager.GetString("Collecting_AppsInstalled");

        /// <summary>
        ///   Looks up a localized string similar to Collecting installed 32-bit applications.
        /// </summary>
        internal static string Collecting_AppsInstalled2 => ResourceManager.GetString("Collecting_AppsInstalled2");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster FQDN.
        /// </summary>
        internal static string Collecting_ClusterFqdn => ResourceManager.GetString("Collecting_ClusterFqdn");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster name.
        /// </summary>
        internal static string Collecting_ClusterName => ResourceManager.GetString("Collecting_ClusterName");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster nodes.
        /// </summary>
        internal static string Collecting_ClusterNameState => ResourceManager.GetString("Collecting_ClusterNameState");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster partitions.
        /// </summary>
        internal static string Collecting_ClusterPartition => ResourceManager.GetString("Collecting_ClusterPartition");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster shared volumes.
        /// </summary>
        internal static string Collecting_ClusterSharedVolume => ResourceManager.GetString("Collecting_ClusterSharedVolume");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster storage.
        /// </summary>
        internal static string Collecting_ClusterStorage => ResourceManager.GetString("Collecting_ClusterStorage");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster storage partitions.
        /// </summary>
        internal static string Collecting_ClusterStoragePartition => ResourceManager.GetString("Collecting_ClusterStoragePartition");

        /// <summary>
        ///   Looks up a localized string similar to Collecting cluster storage volume to partition.
        /// </summary>
        internal static string Collecting_ClusterStorageVolumeToPartition => ResourceManager.GetString("Collecting_ClusterStorageVolumeToPartition");

        /// <summary>
        ///   Looks up a localized string similar to Collecting computer system.
        /// </summary>
        internal static string Collecting_ComputerSystem => ResourceManager.GetString("Collecting_ComputerSystem");

        /// <summary>
        ///   Looks up a localized string similar to Collecting computer system product.
        /// </summary>
        internal static string Collecting_ComputerSystemProduct => ResourceManager.GetString("Collecting_ComputerSystemProduct");

        /// <summary>
        ///   Looks up a localized string similar to Collecting disk drives.
        /// </summary>
        internal static string Collecting_DiskDrive => ResourceManager.GetString("Collecting_DiskDrive");

        /// <summary>
        ///   Looks up a localized string similar to Collecting disk drive physical media.
        /// </summary>
        internal static string Collecting_DiskDrivePhysicalMedia => ResourceManager.GetString("Collecting_DiskDrivePhysicalMedia");

        /// <summary>
        ///   Looks up a localized string similar to Collecting installed applications.
        /// </summary>
        internal static string Collecting_InstalledApps => ResourceManager.GetString("Collecting_InstalledApps");

        /// <summary>
        ///   Looks up a localized string similar to Collecting logical disks.
        /// </summary>
        internal static string Collecting_LogicalDisk => ResourceManager.GetString("Collecting_LogicalDisk");

        /// <summary>
        ///   Looks up a localized string similar to Collecting logical disk to partition.
        /// </summary>
        internal static string Collecting_LogicalDiskToPartition => ResourceManager.GetString("Collecting_LogicalDiskToPartition");

        /// <summary>
        ///   Looks up a localized string similar to Collecting network adapters.
        /// </summary>
        internal static string Collecting_NetworkAdapter => ResourceManager.GetString("Collecting_NetworkAdapter");

        /// <summary>
        ///   Looks up a localized string similar to Collecting network adapter configuration.
        /// </summary>
        internal static string Collecting_NetworkAdapterConfiguration => ResourceManager.GetString("Collecting_NetworkAdapterConfiguration");

        /// <summary>
        ///   Looks up a localized string similar to Collecting operating system.
        /// </summary>
        internal static string Collecting_OperatingSystem => ResourceManager.GetString("Collecting_OperatingSystem");

        /// <summary>
        ///   Looks up a localized string similar to Collecting power meter.
        /// </summary>
        internal static string Collecting_PerfFormattedData_PowerMeterCounter_PowerMeter => ResourceManager.GetString("Collecting_PerfFormattedData_PowerMeterCounter_PowerMeter");

        /// <summary>
        ///   Looks up a localized string similar to Collecting physical media.
        /// </summary>
        internal static string Collecting_PhysicalMedia => ResourceManager.GetString("Collecting_PhysicalMedia");

        /// <summary>
        ///   Looks up a localized string similar to Collecting processors.
        /// </summary>
        internal static string Collecting_Processor => ResourceManager.GetString("Collecting_Processor");

        /// <summary>
        ///   Looks up a localized string similar to Collecting serial number.
        /// </summary>
        internal static string Collecting_SerialNumber => ResourceManager.GetString("Collecting_SerialNumber");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machines.
        /// </summary>
        internal static string Collecting_VMCaption => ResourceManager.GetString("Collecting_VMCaption");

        /// <summary>
        ///   Looks up a localized string similar to Collecting hosting computer systems.
        /// </summary>
        internal static string Collecting_VMDescriptionAndName => ResourceManager.GetString("Collecting_VMDescriptionAndName");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machine information.
        /// </summary>
        internal static string Collecting_VMInfo => ResourceManager.GetString("Collecting_VMInfo");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machine logical disks.
        /// </summary>
        internal static string Collecting_VMLogicalInfo => ResourceManager.GetString("Collecting_VMLogicalInfo");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machine storage.
        /// </summary>
        internal static string Collecting_VMStorage => ResourceManager.GetString("Collecting_VMStorage");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machine storage state.
        /// </summary>
        internal static string Collecting_VMStorageState => ResourceManager.GetString("Collecting_VMStorageState");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machine summary information.
        /// </summary>
        internal static string Collecting_VMSummaryInfo => ResourceManager.GetString("Collecting_VMSummaryInfo");

        /// <summary>
        ///   Looks up a localized string similar to Collecting virtual machine system settings.
        /// </summary>
        internal static string Collecting_VMSysSettings => ResourceManager.GetString("Collecting_VMSysSettings");

        /// <summary>
        ///   Looks up a localized string similar to Collecting video controllers.
        /// </summary>
        internal static string Collecting_VideoController => ResourceManager.GetString("Collecting_VideoController");

        /// <summary>
        ///   Looks up a localized string similar to Collecting Windows storage.
        /// </summary>
        internal static string Collecting_WindowsStorage => ResourceManager.GetString("Collecting_WindowsStorage");

        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string GatherAsync_Complete => ResourceManager.GetString("GatherAsync_Complete");

        /// <summary>
        ///   Looks up a localized string similar to WMI connection failed {0}.
        /// </summary>
        internal static string GetScopedConnection_Failed => ResourceManager.GetString("GetScopedConnection_Failed");

        /// <summary>
        ///   Looks up a localized string similar to Invalid WMI target.
        /// </summary>
        internal static string GetScopedConnection_InvalidTarget => ResourceManager.GetString("GetScopedConnection_InvalidTarget");

        /// <summary>
        ///   Looks up a localized string similar to Unauthorized WMI access.
        /// </summary>
        internal static string GetScopedConnection_Unauthorized => ResourceManager.GetString("GetScopedConnection_Unauthorized");

        /// <summary>
        ///   Looks up a localized string similar to Connecting.
        /// </summary>
        internal static string Query_Connecting => ResourceManager.GetString("Query_Connecting");

        /// <summary>
        ///   Looks up a localized string similar to WMI query failed.
        /// </summary>
        internal static string Query_Failed => ResourceManager.GetString("Query_Failed");

        /// <summary>
        ///   Looks up a localized string similar to Querying.
        /// </summary>
        internal static string Query_Querying => ResourceManager.GetString("Query_Querying");

        /// <summary>
        ///   Looks up a localized string similar to Reading.
        /// </summary>
        internal static string Query_Reading => ResourceManager.GetString("Query_Reading");

        /// <summary>
        ///   Looks up a localized string similar to The collection contains no objects.
        /// </summary>
        internal static string WmiUtilities_GetFirstObjectFromCollection_Arg_Ex => ResourceManager.GetString("WmiUtilities_GetFirstObjectFromCollection_Arg_Ex");
    }
}
