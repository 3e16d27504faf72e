/*
 * Collects GPU and Kubernetes details from a remote host by running shell commands through
 * Connector and parsing their JSON or text output into data model objects stored on the shared
 * _info object. GPU performance picks between an nvidia-smi CSV path and a rocm-smi JSON path,
 * based on the name nvidia-smi reports for GPU index 0. Kubernetes collection first checks for
 * kubectl, then creates _info.KubernetesInformation and runs a fixed sequence of collectors, each
 * advancing one step of a 33-step progress handler. The CSI driver step reads storage classes
 * stored by an earlier step, so the order of that sequence matters.
 */
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.DataModels.GPU;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiDrivers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiStorageCapacity;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// GartaTro Collector asset type collector implementation for Ssh
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Parses rocm-smi style JSON whose top-level properties are one object per card plus a
        /// "system" entry. Each card becomes one GPUDetail, and the "system" entry supplies only
        /// the driver version. Whitespace or empty input returns a fresh SshGPUInformation whose
        /// GPUDetails is never assigned.
        /// </summary>
        public DataModel.GPU.SshGPUInformation GetAmdGpuDetails(string outputData)
        {
            var gpuInfo = new DataModel.GPU.SshGPUInformation();

            var gpuDetails = new List<GPUDetail>();

            if (!string.IsNullOrWhiteSpace(outputData))
            {
                // JObject.Parse throws on text that is not a JSON object, and nothing here catches
                // it, so malformed output propagates to the caller.
                JObject o = JObject.Parse(outputData);

                if (o != null && o.Properties() != null)
                {
                    var gpus = o.PropertyValues();

                    foreach (var gpu in gpus)
                    {
                        // Every value of a card object is read as a string keyed by the rocm-smi
                        // field label, so the lookups below match those labels exactly, including
                        // the unit suffixes in parentheses.
                        var gDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(gpu.ToString());
                        // For a top-level property value, Path is the property name, so this
                        // separates card entries from the single "system" entry.
                        if (!gpu.Path.Equals("system"))
                        {
                            // A missing label leaves its out variable null, so the field it feeds
                            // is null for strings.
                            gDetails.TryGetValue("Card vendor", out string GPUVendor);
                            gDetails.TryGetValue("Card series", out string GPUName);
                            gDetails.TryGetValue("GPU ID", out string GPUDetailId);
                            gDetails.TryGetValue("PCI Bus", out string PCIBus);
                            gDetails.TryGetValue("vram Total Memory (B)", out string TotalMemoryBytes);
                            gDetails.TryGetValue("Max Graphics Package Power (W)", out string PowerMaximumLimitWatts);
                            gDetails.TryGetValue("Voltage (mV)", out string VoltageMv);
                            gDetails.TryGetValue("Serial Number", out string SerialNumber);
                            gDetails.TryGetValue("VBIOS version", out string BiosVersion);

                            var details = new GPUDetail();
                            details.Id = GPUDetailId;
                            details.PCIBus = PCIBus;
                            details.MemoryTotalBytes = System.Convert.ToInt64(TotalMemoryBytes);
                            details.PowerMaximumLimitWatts = System.Convert.ToDouble(PowerMaximumLimitWatts);
                            details.VoltageMv = System.Convert.ToDouble(VoltageMv);
                            details.SerialNumber = SerialNumber;

                            // These three card-level values sit on the shared info object, so with
                            // several cards the last card processed overwrites the earlier ones.
                            gpuInfo.ModelName = GPUName;
                            gpuInfo.BIOSVersion = BiosVersion;
                            gpuInfo.Vendor = GPUVendor;

                            gpuDetails.Add(details);
                        }

                        // This is the complement of the check above, so the "system" entry adds no
                        // GPUDetail and contributes only its driver version.
                        if (gpu.Path.Equals("system"))
                        {
                            gDetails.TryGetValue("Driver version", out string Version);
                            gpuInfo.DriverVersion = Version;
                        }
                    }

                    // The detail list is assigned only after the JSON object parsed, and it stays
                    // empty when the only property is "system".
                    gpuInfo.GPUDetails = gpuDetails;
                }
            }
            return gpuInfo;
        }

        /// <summary>
        /// Reads per-card memory, temperature, power and clock values from rocm-smi JSON. Empty or
        /// whitespace output returns null rather than an empty list, so callers must handle null.
        /// </summary>
        private async Task<List<GPUPerformance>> GetAmdGpuPerformanceInfo(
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // The command is capped at 30 seconds. Its JSON uses the same per-card and "system"
            // layout that GetAmdGpuDetails parses.
            string output = await Connector.ExecuteCommand("rocm-smi --showmeminfo vram -t -c -P -M -i --json", progress, cancellationToken, SshExecOptions.Optional, commandTimeoutSeconds: 30);
            if (string.IsNullOrWhiteSpace(output))
            {
                return null;
            }

            var gpuPerformanceDetails = new List<GPUPerformance>();
            JObject goUtil = JObject.Parse(output);
            if (goUtil != null && goUtil.Properties() != null)
            {
                var gpus = goUtil.PropertyValues();

                foreach (var gpu in gpus)
                {
                    // Each card object is flattened to string values, so numbers arrive as their
                    // text form and are copied without conversion.
                    var gDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(gpu.ToString());
                    // The "system" entry carries no per-card performance data and is skipped, so
                    // only card entries produce a GPUPerformance.
                    if (!gpu.Path.Equals("system"))
                    {
                        gDetails.TryGetValue("vram Total Memory (B)", out string VramTotalMemory);
                        gDetails.TryGetValue("vram Total Used Memory (B)", out string VramTotalUsedMemory);
                        gDetails.TryGetValue("Temperature (Sensor edge) (C)", out string Temperature);
                        gDetails.TryGetValue("Temperature (Sensor mem) (C)", out string TemperatureMemory);
                        gDetails.TryGetValue("Max Graphics Package Power (W)", out string TotalPowerMaximumLimitWatts);
                        gDetails.TryGetValue("Average Graphics Package Power (W)", out string TotalPowerDrawWatts);
                        gDetails.TryGetValue("sclk clock speed", out string ClockGraphicsCurrent);
                        gDetails.TryGetValue("mclk clock speed", out string ClockMemoryCurrent);
                        gDetails.TryGetValue("GPU ID", out string GPUId);

                        // Memory is formatted as "total / used" and power as "max / average". For
                        // example, a total of "17163091968" and used of "4096" gives "17163091968
                        // / 4096". When a label is missing, the null-conditional Trim yields null,
                        // which interpolates as empty, so both missing gives " / ". Clock speeds
                        // and temperatures are copied as reported.
                        var details = new GPUPerformance
                        {
                            MemoryUtilization = $"{VramTotalMemory?.Trim()} / {VramTotalUsedMemory?.Trim()}",
                            Temperature = Temperature,
                            MemoryTemperature = TemperatureMemory,
                            PowerUtilization = $"{TotalPowerMaximumLimitWatts?.Trim()} / {TotalPowerDrawWatts?.Trim()}",
                            ClockGraphicsUtilization = ClockGraphicsCurrent,
                            ClockMemoryUtilization = ClockMemoryCurrent,
                            Id = GPUId
                        };
                        gpuPerformanceDetails.Add(details);
                    }
                }
            }

            return gpuPerformanceDetails;
        }

        /// <summary>
        /// Uses a two-step progress handler: one step to detect the vendor and one to gather
        /// performance fields. The result is null when the chosen path received no output.
        /// </summary>
        private async Task<IEnumerable<GPUPerformance>> GetGpuPerformanceInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var stepProgress = new StepProgressHandler(progress, 2, Trace);

            // Only GPU index 0 is queried, and only its name decides which vendor path runs for
            // every GPU on the host.
            string name = await Connector.ExecuteCommand("nvidia-smi -i 0 --query-gpu=name --format=csv,noheader", stepProgress.NextStepProgress(Language.GetGPUProvider_step), cancellationToken, SshExecOptions.Optional, commandTimeoutSeconds: 30);

            // A null name compares false against 0, so a failed or empty nvidia-smi call, or any
            // name without "NVIDIA" in any casing, sends collection to the rocm-smi path.
            IEnumerable<GPUPerformance> gpuPerformanceInfo = (name?.Length > 0 && name.ToUpperInvariant().Contains("NVIDIA"))
                ? await GetNvidiaGpuPerformanceInfoAsync(stepProgress.NextStepProgress(Language.GetGPUPerformanceFields_Step), cancellationToken)
                : await GetAmdGpuPerformanceInfo(stepProgress.NextStepProgress(Language.GetGPUPerformanceFields_Step), cancellationToken);

            // Completes the handler after whichever branch ran, so the progress total stays
            // consistent on both paths.
            stepProgress.Complete();

            return gpuPerformanceInfo;
        }

        /// <summary>
        /// Parses one CSV line per GPU from nvidia-smi, with columns in the exact order of the
        /// query list. The value pairs are formatted as "current / max", the reverse of the AMD
        /// "total / used" layout.
        /// </summary>
        private async Task<IEnumerable<GPUPerformance>> GetNvidiaGpuPerformanceInfoAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The noheader format means every line is data, and the column order of this query
            // string defines the indexes used below. Changing either requires changing both.
            string output = await Connector.ExecuteCommand("nvidia-smi --query-gpu=uuid,memory.total,memory.used,temperature.gpu,temperature.memory,power.max_limit,power.draw,clocks.max.graphics,clocks.current.graphics,clocks.max.memory,clocks.current.memory --format=csv,noheader", progress, cancellationToken, SshExecOptions.None, commandTimeoutSeconds: 30);
            if (string.IsNullOrWhiteSpace(output))
            {
                return null;
            }

            // RemoveEmptyEntries drops the blank piece produced by a trailing newline, so no empty
            // GPU entry appears.
            var gpuLines = output.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Index 0 is the uuid. Memory pairs column 2 (used) over 1 (total), power pairs 6
            // (draw) over 5 (max limit), and the clocks pair current over max, for example "1024
            // MiB / 16384 MiB". A line with fewer than 11 columns throws IndexOutOfRangeException.
            // ToList makes that happen inside this method.
            return gpuLines.Select(line => line.Split(',')).Select(gpuColumns =>
                    new GPUPerformance
                    {
                        Id = gpuColumns[0].Trim(),
                        MemoryUtilization = $"{gpuColumns[2].Trim()} / {gpuColumns[1].Trim()}",
                        Temperature = gpuColumns[3].Trim(),
                        MemoryTemperature = gpuColumns[4].Trim(),
                        PowerUtilization = $"{gpuColumns[6].Trim()} / {gpuColumns[5].Trim()}",
                        ClockGraphicsUtilization = $"{gpuColumns[8].Trim()} / {gpuColumns[7].Trim()}",
                        ClockMemoryUtilization = $"{gpuColumns[10].Trim()} / {gpuColumns[9].Trim()}"
                    }).ToList();
        }

        /// <summary>
        /// Records an integrated graphics device from lspci as a single SshInternalGpuInformation.
        /// Nothing is stored when no VGA line is found.
        /// </summary>
        private async Task GetInternalGpuInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The list always receives exactly one entry. If lspci lists several VGA devices,
            // their names all arrive together in the one Name string.
            List<SshInternalGpuInformation> gpus = new List<SshInternalGpuInformation>();

            //GPU name & memory provided by lspci info for VGA
            string output = await Connector.ExecuteCommand("lspci | grep VGA | cut -d \":\" -f3", progress, cancellationToken, SshExecOptions.Optional);
            // With no VGA output, this returns before touching _info, so any existing GPU
            // information is left unchanged.
            if (string.IsNullOrWhiteSpace(output))
            {
                return;
            }

            // Takes the bus address of the VGA device and reads the size of its prefetchable
            // memory region from the verbose lspci output. The text after "=" looks like "256M]".
            string memoryOutput = await Connector.ExecuteCommand("cardid=$(lspci | grep VGA |cut -d \" \" -f1);lspci -v -s $cardid | grep \" prefetchable\" | cut -d \"=\" -f2", progress, cancellationToken, SshExecOptions.Optional);
            // This stays 0 when the memory command returns nothing or parsing fails, because
            // TryParse also sets its out value to 0 on failure.
            long memoryMb = 0;
            if (!string.IsNullOrWhiteSpace(memoryOutput))
            {
                // Removing ] and converting the string to long type
                memoryOutput = memoryOutput.Replace("]", "");
                // After the "]" is removed, the last character is treated as the unit and cut off.
                // "256M" parses to 256, and "8G" parses to 8 and is then scaled to 8192 MB below.
                // Any other unit letter is dropped without scaling.
                if (long.TryParse(memoryOutput.Substring(0, memoryOutput.Length - 1), out memoryMb))
                {
                    //GPU Memory value comes out in GB so convert it to MB setting if conversion is successful, 
                    if(memoryOutput.EndsWith("G"))
                    {                            
                        // Converts gigabytes to megabytes, for example 8 * 1024 = 8192.
                        memoryMb *= 1024;
                    }
                }
            }
            else
            {
                // The device is still recorded with MemoryMb 0 when no memory text came back.
                Trace.Warn("Unable to get memory information for Internal card");
            }

            // Creates the container only when missing, so discrete GPU data already stored on it
            // is kept.
            if (_info.GPUInformation == null)
            {
                _info.GPUInformation = new SshGPUInformation();
            }

            gpus.Add(new SshInternalGpuInformation
            {
                Name = output,
                MemoryMb = memoryMb
            });

            // Replaces any earlier internal GPU list rather than appending to it.
            _info.GPUInformation.InternalGpuInformation = gpus;
        }

        private async Task FillKubernetesInformation(
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // The step count of 33 matches the number of NextStepProgress calls below. Adding or
            // removing a collector call means changing this count too.
            var stepProgress = new StepProgressHandler(progress, 33, Trace);

            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - START gathering Kubernetes information for host {_config.Host} ...");

            //
            // Check if kubectl commands are available on the node
            // 
            bool _isKubectlInstalled = await IsKubectlInstalled(stepProgress.NextStepProgress("IsKubectlInstalled_Step"), cancellationToken);
            // When kubectl is missing, this returns before KubernetesInformation is created, so
            // none of the collectors run and the handler is not completed.
            if (!_isKubectlInstalled)
            {
                Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - kubectl is not installed on this host {_config.Host}. Not running any of the commands.");
                return;
            }

            // Each run starts from a fresh object that the following collectors fill in. The order
            // is significant: the pods result feeds the persistent volume claim step, and the CSI
            // driver step matches drivers against the storage classes stored by the earlier
            // storage class step.
            _info.KubernetesInformation = new SshKubernetesInformation();

            // Get Cluster IP
            string clusterIpForHost = await GetKubernetesClusterIpForHost(stepProgress.NextStepProgress("GetKubernetesClusterIp_Step"), cancellationToken);

            // Kubernetes Nodes
            await RunKubernetesNodeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesNodes_Step"), cancellationToken);

            // Kubernetes PODs
            var podAndContainers = await RunKubernetesPodsContainersAndVolumesCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesPodsContainersAndVolumes_Step"), cancellationToken);

            // Kubernetes Stateful Sets
            await RunKubernetesStatefulSetCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesStatefulSets_Step"), cancellationToken);

            // Kubernetes Replica Sets
            await RunKubernetesReplicaSetCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesReplicaSets_Step"), cancellationToken);

            // Kubernetes Volume Snapshots
            await RunKubernetesVolumeSnapshotsCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesVolumeSnapshots_Step"), cancellationToken);

            // Kubernetes Volume Snapshot Content
            await RunKubernetesVolumeSnapshotsContentCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesVolumeSnapshotsContent_Step"), cancellationToken);

            // Kubernetes StorageClass
            await RunKubernetesStorageClassesCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesStorageClasses_Step"), cancellationToken);

            // Kubernetes Node Volumne Attachment
            await RunKubernetesNodeVolumneAttachmentCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesNodeVolumeAttachment_Step"), cancellationToken);

            //
            // Different Persistent Volumes
            // 

            // Kubernetes: PersistentVolumeClaims
            await RunKubernetesPersistentVolumeClaimsAsync(clusterIpForHost, podAndContainers, stepProgress.NextStepProgress("GetKubernetesPersistentVolumeClaims_Step"), cancellationToken);

            // Kubernetes: CSI
            await RunKubernetesCsiPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesCsiPersistentVolume_Step"), cancellationToken);

            // Kubernetes: vSphereVolume
            await RunKubernetesVSpherePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesVSphereVolumePersistentVolume_Step"), cancellationToken);

            // Kubernetes: AwsElasticBlockStore
            await RunKubernetesAwsEbsPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesAwsEbsPersistentVolume_Step"), cancellationToken);

            // Kubernetes: StorageOs
            await RunKubernetesStorageOsVolumePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesStorageOSVolumePersistentVolume_Step"), cancellationToken);

            // Kubernetes: ScaleIO
            await RunKubernetesScaleIOVolumePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesScaleIOPersistentVolume_Step"), cancellationToken);

            // Kubernetes: Rbd
            await RunKubernetesRbdVolumePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesRbdPersistentVolume_Step"), cancellationToken);

            // Kubernetes: Quobyte
            await RunKubernetesQuobyteVolumePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesQuobytePersistentVolume_Step"), cancellationToken);

            // Kubernetes: Portworx
            await RunKubernetesPortworxVolumePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesPortworxPersistentVolume_Step"), cancellationToken);

            // Kubernetes: Photon
            await RunKubernetesPhotonPdPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesPhotonPersistentVolume_Step"), cancellationToken);

            // Kubernetes: Nfs
            await RunKubernetesNfsPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesNfsPersistentVolume_Step"), cancellationToken);

            // Kubernetes: AzureDisk
            await RunKubernetesAzureDiskPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesAzureDiskPersistentVolume_Step"), cancellationToken);

            // Kubernetes: AzureFile
            await RunKubernetesAzureFilePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesAzureFilePersistentVolume_Step"), cancellationToken);

            // Kubernetes: Local    
            await RunKubernetesLocalPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesLocalPersistentVolume_Step"), cancellationToken);

            // Kubernetes: GcePersistentDisk
                // Older version has Zone property while in the newer version have the FsType property
            await RunKubernetesGceDiskPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesGceDiskPersistentVolume_Step"), cancellationToken);

            // Kubernetes: CephFs

            await RunKubernetesCephFsPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesCephFsPersistentVolume_Step"), cancellationToken);

            // Kubernetes: Cinder
            await RunKubernetesCinderPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesCinderPersistentVolume_Step"), cancellationToken);

            // Kubernetes: FC
            await RunKubernetesFibreChannelPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesFibreChannelPersistentVolume_Step"), cancellationToken);

            // Kubernetes: FlexVolume
            await RunKubernetesFlexVolumePersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesFlexVolumePersistentVolume_Step"), cancellationToken);

            // Kubernetes: Flocker
            await RunKubernetesFlockerPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesFlockerPersistentVolume_Step"), cancellationToken);

            // Kubernetes: Glusterfs
            await RunKubernetesGlusterFsPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesGlusterFsPersistentVolume_Step"), cancellationToken);


            // Kubernetes: iscsi
            await RunKubernetesIscsiDiskPersistentVolumeCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesIscsiDiskPersistentVolume_Step"), cancellationToken);

            // Kubernetes: CSIDriver
            await RunKubernetesCsiDriversCommands(clusterIpForHost, stepProgress.NextStepProgress("GetKubernetesCsiDrivers_Step"), cancellationToken);

            // Marks all remaining progress as done after the final collector, the CSI driver step.
            stepProgress.Complete();

        }

        /// <summary>
        /// Builds KubernetesCsiDriver entries from kubectl JSON and attaches storage capacity
        /// values to drivers that report StorageCapacity. Any exception while processing is logged
        /// and ends the method, leaving the stored driver list as it was.
        /// </summary>
        private async Task RunKubernetesCsiDriversCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {            
            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - START Collecting CSI Driver information for host {_config.Host}...");

            List<KubernetesCsiDriver> csiDrivers = new List<KubernetesCsiDriver>();
            
            // Both kubectl queries run before any check, so the capacity query is issued even when
            // the driver query returns nothing.
            string csiDriversOutput = await Connector.ExecuteCommand("kubectl get CSIDrivers -o json --all-namespaces", progress, cancellationToken, SshExecOptions.Optional);

            string storageCapacityOutput = await Connector.ExecuteCommand("kubectl get CSIStorageCapacities -o json --all-namespaces", progress, cancellationToken, SshExecOptions.Optional);

            // Without driver output, this returns before the try block, and the stored driver list
            // is not modified.
            if (string.IsNullOrWhiteSpace(csiDriversOutput))
            {
                return;
            }

            try
            {
                // A JSON document without an items list produces no change; the stored list is
                // replaced only inside the following check.
                KubernetesCsiDriversRoot csiDriversRoot = JsonConvert.DeserializeObject<KubernetesCsiDriversRoot>(csiDriversOutput);

                if (csiDriversRoot != null && csiDriversRoot.Items != null)
                {
                    foreach (GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiDrivers.Item sourceCsiDriver in csiDriversRoot.Items)
                    {
                        // SKip the object if the UID is already in the collection
                        if (_info.KubernetesInformation.CsiDrivers.Any(x => x.Uid.Equals(sourceCsiDriver.Metadata?.Uid, StringComparison.OrdinalIgnoreCase))) 
                        {
                            // The duplicate check compares UIDs case-insensitively and only
                            // against drivers stored before this call, not against drivers added
                            // earlier in the same loop.
                            Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - detected this item {sourceCsiDriver.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - Starting to build KubernetesCsiDriver for {sourceCsiDriver.Metadata?.Name} ...");

                        KubernetesCsiDriver csiDriver = new KubernetesCsiDriver();
                        csiDriver.CsiDriverName = sourceCsiDriver.Metadata?.Name;
                        csiDriver.Uid = sourceCsiDriver.Metadata?.Uid;
                        csiDriver.Cluster = clusterIp;
                        // A missing spec or a missing flag both count as false.
                        csiDriver.AttachRequired = sourceCsiDriver.Spec?.AttachRequired ?? false;                        
                        csiDriver.FSGroupPolicy = sourceCsiDriver.Spec?.FsGroupPolicy;
                        // Lifecycle modes are joined into one string, for example ["Persistent",
                        // "Ephemeral"] becomes "Persistent, Ephemeral". A missing list stays null.
                        csiDriver.VolumeLifecycleModes = sourceCsiDriver.Spec?.VolumeLifecycleModes == null ? null : string.Join(", ", sourceCsiDriver.Spec.VolumeLifecycleModes);
                        // This flag decides whether the capacity block below runs for this driver.
                        csiDriver.StorageCapacity = sourceCsiDriver.Spec?.StorageCapacity ?? false;

                        // Fill out the Storage Capacity properties if StorageCapacity is true
                        if (csiDriver.StorageCapacity && !string.IsNullOrWhiteSpace(storageCapacityOutput))
                        {
                            // track count of non-empty csi CSIStorageCapacities objects
                            base.Session.Telemetry.AddEvent("GenericCollectionStats", "K8CsiDrivers", new Dictionary<string, string> { { "Type", "csiStorageCapacity" } });

                            // The capacity JSON is deserialized again for each driver that has
                            // StorageCapacity set. A parse failure here is caught below and
                            // discards every driver built so far in this call.
                            KubernetesCsiStorageCapacityRoot storageCapacityRoot = JsonConvert.DeserializeObject<KubernetesCsiStorageCapacityRoot>(storageCapacityOutput);

                            // When no capacity items match, the three capacity properties keep
                            // whatever defaults a new KubernetesCsiDriver has.
                            if (storageCapacityRoot != null && storageCapacityRoot.Items != null)
                            {
                                foreach (var item in storageCapacityRoot.Items)
                                {
                                    // A capacity object belongs to the driver when the storage
                                    // class it names has the driver as its provisioner. When
                                    // several objects match, the last one overwrites the earlier
                                    // values.
                                    if (_info.KubernetesInformation.StorageClasses.Any(x => x.StorageClassName == item?.Spec?.StorageClassName && x.Provisioner == sourceCsiDriver?.Metadata?.Name))
                                    {
                                        // The capacity and maximum volume size strings are
                                        // converted by the GetSizeValueFromString extension. A
                                        // missing spec passes null to it.
                                        csiDriver.CapacityBytes = (item?.Spec?.Capacity).GetSizeValueFromString();
                                        csiDriver.MaxVolumeSizeBytes = (item?.Spec?.MaximumVolumeSize).GetSizeValueFromString();
                                        csiDriver.StorageClassName = item?.Spec?.StorageClassName;
                                    }
                                }
                            }
                        }

                        // Every driver that passed the duplicate check is added, whether or not
                        // capacity data was found.
                        csiDrivers.Add(csiDriver);

                    }

                    Trace.Log(LogLevel.Information, $"SshAdapter.Kubernetes - END Collecting CSI Driver information for host {_config.Host}...");
                    // Replaces the stored list with its earlier drivers followed by those built in
                    // this call. This happens only when the driver JSON had an items list.
                    csiDrivers.InsertRange(0, _info.KubernetesInformation.CsiDrivers);
                    _info.KubernetesInformation.CsiDrivers = csiDrivers;
                }
            } catch (Exception ex)
            {
                // The whole exception, including its stack trace, goes into the error log. The
                // method then returns without replacing the stored driver list.
                Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the CSI Driver data for host {_config.Host}...Exception: {ex}");

                return;
            }

        }
    }
}
