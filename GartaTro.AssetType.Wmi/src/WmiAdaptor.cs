/*
 * Collects an inventory of a Windows host over WMI through an IWmiConnector and stores it as one
 * JSON manifest entry. InitializationCallback gathers the operating system, product, computer
 * system, processor and BIOS serial number. QueryAsync starts from the inherited Information
 * object and adds installed applications from two registry uninstall keys, disk, network, video
 * and storage classes, Hyper-V host and VM data, and cluster data when a cluster answers, then
 * binds the result to WmiInformation. GatherAsync serializes that result into TargetInfo.json.
 * Each stage creates a StepProgressHandler with a fixed step count and gives every connector call
 * its own sub-progress. The WmiQuery overload of QueryAsync passes a caller's query straight to
 * the connector.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.AssetType.Wmi.Configuration;
using GartaTro.AssetType.Wmi.Connector;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.AssetType.Wmi.Utilities;
using Newtonsoft.Json.Linq;
using Resources = GartaTro.AssetType.Wmi.Resources;

namespace GartaTro.AssetType.Wmi
{
    /// <summary>
    ///     GartaTro Collector asset type collector implementation for Wmi
    /// </summary>
    [AdaptorConfig(
        name: "WMI",
        aid: "GartaTro.AssetType.Wmi",
        description: "GartaTro Collector asset type collector implementation for Wmi",
        flags: AdaptorFlag.None,
        assemblyPath: null,
        information:"{'ConfigClass':'GartaTro.AssetType.Wmi.Configuration.WmiConfig, GartaTro.AssetType.Wmi, Version=1.0.0.0', \r\n                       'GatherTypes':[{'GatherType':'config', 'OptionsClass': null}],\r\n                       'QueryTypes':[{'QueryType':'wmiQuery', \r\n                                      'OptionsClass': 'GartaTro.AssetType.Wmi.DataModel.WmiQuery, GartaTro.AssetType.Wmi, Version=1.0.0.0', \r\n                                      'ResultClass': 'Newtonsoft.Json.Linq.JArray, Newtonsoft.Json, Version=13.0.0.0'},\r\n                                     {'QueryType':'targetInfo', \r\n                                      'OptionsClass': null, \r\n                                      'ResultClass': 'GartaTro.AssetType.Wmi.DataModel.WmiInformation, GartaTro.AssetType.Wmi, Version=1.0.0.0'}]}")]
    public class WmiAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// WMI namespace paths handed to the connector as scope strings: cimv2 for the OS, hardware
        /// and registry reads, Storage for MSFT_Disk, MSCluster for the cluster classes and
        /// virtualization v2 for the Hyper-V Msvm classes.
        /// </summary>
        private const string CimV2Scope = @"root\cimv2";
        private const string WindowsStorageScope = @"root\Microsoft\Windows\Storage";
        private const string MsClusterScope = @"root\MSCluster";
        private const string VirtualizationV2Scope = @"root\virtualization\v2";

        /// <summary>
        /// Used for Host, User and Password when the constructor builds a connector;
        /// InitializationCallback also reports Host and User.
        /// </summary>
        private WmiConfig Configuration { get; }
        private IWmiConnector Connector { get; }

        /// <summary>
        /// Reads both the native and the WOW6432Node uninstall keys so that 32-bit applications on
        /// a 64-bit host are listed too; the two result sets are concatenated with no
        /// deduplication, so an entry present under both keys appears twice.
        /// </summary>
        private async Task<WmiAppInformation[]> GatherAppListAsync(IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken)
        {
            // Two steps, one for each registry read below, in that order.
            var progress = new StepProgressHandler(progressReport, 2, Trace);
            var ignore = new[] {"Microsoft SQL Server 14", "Microsoft SQL Server 2017"};
            var result = new List<WmiAppInformation>();
            result.AddRange(
                await Connector.GetRegistryValues(CimV2Scope,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    progress.NextStepProgress(Resources.Language.Collecting_AppsInstalled), cancellationToken,
                    ignore, uint.MaxValue));
            result.AddRange(
                await Connector.GetRegistryValues(CimV2Scope,
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                    progress.NextStepProgress(Resources.Language.Collecting_AppsInstalled2), cancellationToken,
                    ignore, uint.MaxValue));
            progress.Complete();
            return result.ToArray();
        }

        /// <summary>
        /// The result always has HostingComputerSystems; VirtualMachines and VmStorage are added
        /// only when the VM query returns a non-empty array, so readers of VmInfo must allow those
        /// keys to be missing.
        /// </summary>
        private async Task<JObject> GatherVmInfoAsync(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            JObject res = new JObject();
            // Three steps are declared; the third NextStepProgress call is made only when virtual
            // machines exist.
            StepProgressHandler progress = new StepProgressHandler(progressReport, 3, Trace);
            res.Add("HostingComputerSystems",
                await Connector.Query(VirtualizationV2Scope,
                    "SELECT * FROM Msvm_ComputerSystem WHERE Description = 'Microsoft Hosting Computer System'",
                    progress.NextStepProgress(Resources.Language.Collecting_VMDescriptionAndName),
                    cancellationToken, true));
            JArray vms = await Connector.Query(VirtualizationV2Scope,
                "SELECT * FROM Msvm_ComputerSystem WHERE Caption = 'Virtual Machine'",
                progress.NextStepProgress(Resources.Language.Collecting_VMCaption), cancellationToken, true);
            // The query can yield null or an empty array; in both cases no VM keys are written and
            // the third progress step is not used.
            if ((vms != null) && vms.Any())
            {
                res.Add("VirtualMachines", vms);
                // VMs with a missing or blank ElementName are dropped from the storage lookup; for
                // VMs named "A", "" and null, vmNames is ["A"].
                string[] vmNames = vms
                                   .Select(t => t["ElementName"]?.ToString() ?? string.Empty)
                                   .Where(s => !string.IsNullOrWhiteSpace(s))
                                   .ToArray();
                JArray vmStorage = await GetVmStorageData(progress.NextStepProgress(Resources.Language.Collecting_VMStorage), vmNames,
                    cancellationToken);
                res.Add("VmStorage", vmStorage);
                // Each VM also carries its own storage data, under the names the data model reads.
                foreach (JObject storage in vmStorage)
                {
                    // First cannot miss here because every storage entry's ElementName comes from
                    // vmNames, which were taken from vms; when two VMs share a name, only the
                    // first receives the storage data.
                    JObject vm = vms.OfType<JObject>().First(t => t["ElementName"]?.ToString() == storage["ElementName"]?.ToString());
                    // The storage entry's lowercase keys are copied onto the VM under PascalCase
                    // names; every entry in vmStorage carries all of them, since GetVmStorageData
                    // adds an entry only after its four calls finish.
                    vm["Summary"] = storage["summary"];
                    vm["VirtualSystem"] = storage["virtualSystemData"];
                    vm["LogicalDiskInfo"] = storage["logicalDiskInfo"];
                    vm["StorageState"] = storage["storageState"];
                }
            }

            progress.Complete();
            return res;
        }

        /// <summary>
        /// For each VM name, fetches summary information, then uses the InstanceID and Name found
        /// in that summary to query its settings data, its logical disks and its storage state. A
        /// VM without summary data or without an InstanceID is logged and left out of the returned
        /// array.
        /// </summary>
        private async Task<JArray> GetVmStorageData(IProgress<IProgressDetails> progressReport, string[] vms,
            CancellationToken cancellationToken)
        {
            JArray res = new JArray();
            // With no names, an empty array is returned before any progress handler is created.
            if (!vms.Any())
            {
                return res;
            }

            // Four progress steps are reserved per VM, matching the four NextStepProgress calls of
            // a VM that completes; a skipped VM issues fewer.
            StepProgressHandler progress = new StepProgressHandler(progressReport, vms.Length * 4, Trace);
            // Passed unchanged to GetVmSummaryInformationAsync as the list of requested summary
            // items, along with uint.MaxValue.
            uint[] requestedInformation =
            {
                0,
                1,
                4,
                100,
                102,
                103,
                106,
                112
            };
            foreach (string vm in vms)
            {
                // ElementName is the key GatherVmInfoAsync uses to match this entry back to its VM
                // object.
                JObject vmInfo = new JObject { { "ElementName", vm } };
                JArray data = await Connector.GetVmSummaryInformationAsync(VirtualizationV2Scope, vm, requestedInformation,
                    uint.MaxValue, progress.NextStepProgress(Resources.Language.Collecting_VMSummaryInfo),
                    cancellationToken, true);
                // A skipped VM uses only one of its four reserved progress steps.
                if (data == null)
                {
                    Trace.Warn($"Unable to find SummaryInfo for vm {vm}");
                    continue;
                }

                vmInfo.Add("summary", data);
                // Takes the first non-blank value across the summary rows; rows with InstanceID
                // null and then "X" give "X". Name may still be null, in which case the
                // interpolated SystemName literal below is empty.
                string instanceId = data.Select(r => r["InstanceID"]?.ToString())
                    .FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                string name = data.Select(r => r["Name"]?.ToString())
                    .FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                if (instanceId == null)
                {
                    Trace.Warn($"No InstanceId found for vm {vm}");
                    continue;
                }

                // Escaping keeps the name inside its quoted WQL literal; a name a"b becomes a\"b.
                // The same escaped value serves both logical disk queries.
                string safeName = WmiUtilities.EscapeWqlString(name);
                vmInfo.Add("virtualSystemData", await Connector.Query(VirtualizationV2Scope,
                    $"SELECT * FROM Msvm_VirtualSystemSettingData Where instanceID = '{WmiUtilities.EscapeWqlString(instanceId)}'",
                    progress.NextStepProgress(Resources.Language.Collecting_VMSysSettings), cancellationToken, true));
                vmInfo.Add("logicalDiskInfo", await Connector.Query(VirtualizationV2Scope,
                    $"SELECT * FROM Msvm_LogicalDisk WHERE SystemName =\"{safeName}\"",
                    progress.NextStepProgress(Resources.Language.Collecting_VMLogicalInfo), cancellationToken, true));
                // Runs the same logical disk query as logicalDiskInfo, but through
                // GetVmStorageStateAsync.
                vmInfo.Add("storageState", await Connector.GetVmStorageStateAsync(VirtualizationV2Scope,
                    $"SELECT * FROM Msvm_LogicalDisk WHERE SystemName =\"{safeName}\"",
                    progress.NextStepProgress(Resources.Language.Collecting_VMStorageState), cancellationToken, true));
                // Reached only after all four connector calls, so each returned entry has
                // ElementName, summary, virtualSystemData, logicalDiskInfo and storageState.
                res.Add(vmInfo);
            }

            progress.Complete();
            return res;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WmiAdaptor" /> class.
        /// </summary>
        /// <param name="assetType">The associated <see cref="IAssetTypeInformation" /></param>
        /// <param name="config">Additional <see cref="JObject"/> information about the adaptor.</param>
        /// <param name="conn">Additional <see cref="IWmiConnector"/> information about the adaptor.</param>
        /// <remarks>Setup instance level variables and get them ready for operations.</remarks>
        public WmiAdaptor(IAssetTypeInformation assetType, WmiConfig config, IWmiConnector conn)
            : base(assetType)
        {
            // A configuration is required; the connector is optional.
            Enforce.NotNull(config, nameof(config));
            Configuration = config;
            TargetFolder = "Collection";
            // When no connector is supplied, one is built from the configured host and credentials
            // and shares this adaptor's Trace; the two-argument constructor always takes this
            // path. A supplied connector is used as is, and the host and credentials are then not
            // used to connect.
            Connector = conn ?? new WmiConnector(Trace, config.Host, config.User, config.Password);
            Trace.Debug($"New instance of {nameof(WmiAdaptor)} created.");
        }

        public WmiAdaptor(IAssetTypeInformation assetType, WmiConfig config) : this(assetType, config, null)
        {
        }


        /// <inheritdoc />
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            JObject info = new JObject();
            // Five steps, one for each connector call below, in order.
            StepProgressHandler initProgress = new StepProgressHandler(progress, 5, Trace);
            // Host and user come from the configuration without a query; the password is not
            // included.
            info.Add("Host", Configuration.Host);
            info.Add("user", Configuration.User);
            info.Add("OperatingSystem",
                await Connector.QueryOne(CimV2Scope, "SELECT * FROM Win32_OperatingSystem WHERE Primary=TRUE",
                    initProgress.NextStepProgress(Resources.Language.Collecting_OperatingSystem), cancellationToken, false));
            info.Add("ComputerSystemProduct", await Connector.QueryOne(CimV2Scope,
                "SELECT * FROM Win32_ComputerSystemProduct",
                initProgress.NextStepProgress(Resources.Language.Collecting_ComputerSystemProduct), cancellationToken, false));
            info.Add("ComputerSystem",
                await Connector.QueryOne(CimV2Scope, "SELECT * FROM Win32_ComputerSystem",
                    initProgress.NextStepProgress(Resources.Language.Collecting_ComputerSystem), cancellationToken, false));
            info.Add("Processor",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_Processor",
                    initProgress.NextStepProgress(Resources.Language.Collecting_Processor), cancellationToken, false));
            // QueryValue reads the single SerialNumber property; unlike the four calls above, this
            // one passes true as its last argument.
            info.Add("SerialNumber",
                await Connector.QueryValue(CimV2Scope, "SELECT SerialNumber FROM Win32_BIOS",
                    initProgress.NextStepProgress(Resources.Language.Collecting_SerialNumber), cancellationToken, true));

            initProgress.Complete();
            return info;
        }

        /// <inheritdoc />
        public override async Task GatherAsync(IManifestConsumer consumer,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The consumer is required; progress and cancellation flow into QueryAsync.
            Enforce.NotNull(consumer, nameof(consumer));
            Trace.Debug("Collecting Configuration...");
            // QueryAsync runs first, its WmiInformation is turned into a JToken and wrapped as a
            // TempFile entry named TargetInfo.json, and that entry is then added to the consumer.
            await consumer.Add(
                await MakeManifestEntry<TempFile>("TargetInfo.json",
                    JToken.FromObject(await QueryAsync(progress, cancellationToken))),
                cancellationToken);
            Trace.Debug("Configuration Collected successfully.");
        }

        /// <summary>
        ///     Perform actions in order to get parameters from wmi host connections
        /// </summary>
        /// <returns>A <see cref="WmiInformation" /> instance.</returns>
        public async Task<WmiInformation> QueryAsync(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // Twenty-two steps are declared; thirteen NextStepProgress calls always run and seven
            // more run only when cluster data is found, so at most twenty are used.
            StepProgressHandler queryProgress = new StepProgressHandler(progress, 22, Trace);
            JObject targetInfo = new JObject();
            // Merging Information first means any key added below that already exists in
            // Information makes JObject.Add throw ArgumentException, so new keys must not clash
            // with those from initialization.
            targetInfo.Merge(Information);
            targetInfo.Add("InstalledApps",
                JArray.FromObject(await GatherAppListAsync(
                    queryProgress.NextStepProgress(Resources.Language.Collecting_InstalledApps), cancellationToken)));
            targetInfo.Add("PhysicalMedia",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_PhysicalMedia",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_PhysicalMedia), cancellationToken, false));
            targetInfo.Add("DiskDrive",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_DiskDrive",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_DiskDrive), cancellationToken, false));
            targetInfo.Add("DiskDrivePhysicalMedia",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_DiskDrivePhysicalMedia",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_DiskDrivePhysicalMedia),
                    cancellationToken, false));
            targetInfo.Add("LogicalDisk",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_LogicalDisk",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_LogicalDisk), cancellationToken, false));
            targetInfo.Add("LogicalDiskToPartition",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_LogicalDiskToPartition",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_LogicalDiskToPartition), cancellationToken, false));
            targetInfo.Add("PerfFormattedData_PowerMeterCounter_PowerMeter",
                await Connector.Query(CimV2Scope,
                    "SELECT * FROM Win32_PerfFormattedData_PowerMeterCounter_PowerMeter  WHERE Name='_Total'",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_PerfFormattedData_PowerMeterCounter_PowerMeter), cancellationToken, false));
            targetInfo.Add("NetworkAdapterConfiguration",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_NetworkAdapterConfiguration",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_NetworkAdapterConfiguration), cancellationToken, false));
            targetInfo.Add("NetworkAdapter",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_NetworkAdapter",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_NetworkAdapter), cancellationToken, false));
            targetInfo.Add("VideoController",
                await Connector.Query(CimV2Scope, "SELECT * FROM Win32_VideoController",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_VideoController), cancellationToken, false));
            // This call and the VM and cluster calls below pass true as their last argument, while
            // the cimv2 hardware queries above pass false.
            targetInfo.Add("WindowsStorage",
                await Connector.Query(WindowsStorageScope, "SELECT * FROM MSFT_Disk",
                    queryProgress.NextStepProgress(Resources.Language.Collecting_WindowsStorage), cancellationToken, true));
            targetInfo.Add("VmInfo",
                await GatherVmInfoAsync(queryProgress.NextStepProgress(Resources.Language.Collecting_VMInfo), cancellationToken));
            // A null result means the cluster namespace returned no instance; ClusterInformation
            // is then omitted and the seven cluster steps are skipped.
            JToken clusterName = await Connector.QueryOne(MsClusterScope, "SELECT Name, Fqdn FROM MSCluster_Cluster",
                queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterName), cancellationToken, true);
            if (clusterName != null)
            {
                JObject clusterInfo = new JObject();
                // Name and Fqdn are taken from the one cluster object, since the query selects
                // only those two properties.
                clusterInfo.Add("ClusterName", clusterName["Name"]);
                clusterInfo.Add("ClusterFullyQualifiedDomainName", clusterName["Fqdn"]);
                // The node's own FQDN comes from MSCluster_ClusterUtilities, separate from the
                // cluster FQDN above.
                clusterInfo.Add("NodeFullyQualifiedDomainName",
                    await Connector.QueryValue(MsClusterScope,
                        "SELECT Fqdn FROM MSCluster_ClusterUtilities",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterFqdn), cancellationToken, true));
                clusterInfo.Add("ClusterNodes",
                    await Connector.QueryValues(MsClusterScope, "SELECT Name FROM MSCluster_Node",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterNameState), cancellationToken, true));
                clusterInfo.Add("ClusterDisk",
                    await Connector.Query(MsClusterScope, "SELECT * FROM MSCluster_Disk",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterStorage), cancellationToken, true));
                clusterInfo.Add("ClusterDiskPartition",
                    await Connector.Query(MsClusterScope, "SELECT * FROM MSCluster_DiskPartition",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterPartition), cancellationToken, true));
                clusterInfo.Add("ClusterSharedVolume",
                    await Connector.Query(MsClusterScope, "SELECT * FROM MSCluster_ClusterSharedVolume",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterSharedVolume), cancellationToken, true));
                clusterInfo.Add("ClusterDiskToDiskPartition",
                    await Connector.Query(MsClusterScope, "SELECT * FROM MSCluster_DiskToDiskPartition",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterStoragePartition),
                        cancellationToken, true));
                clusterInfo.Add("ClusterSharedVolumeToPartition",
                    await Connector.Query(MsClusterScope, "SELECT * FROM MSCluster_ClusterSharedVolumeToPartition",
                        queryProgress.NextStepProgress(Resources.Language.Collecting_ClusterStorageVolumeToPartition), cancellationToken, true));
                // Added only after all seven cluster queries complete, so ClusterInformation is
                // either complete or absent.
                targetInfo.Add("ClusterInformation", clusterInfo);
            }

            // Completes the handler with the final message, whatever number of steps were used.
            queryProgress.Complete(Resources.Language.GatherAsync_Complete);
            // Newtonsoft binds the collected keys to WmiInformation members by name; keys with no
            // matching member do not appear on the returned object.
            return targetInfo.ToObject<WmiInformation>();
        }

        /// <summary>
        ///     Perform a WMI query.
        /// </summary>
        public Task<JArray> QueryAsync(WmiQuery query, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The scope, query text and MaxRecords come straight from the caller and are sent as
            // written, with no escaping, and false as the last argument.
            return Connector.Query(query.Scope, query.Query, query.MaxRecords, progress, cancellationToken, false);
        }
    }
}
