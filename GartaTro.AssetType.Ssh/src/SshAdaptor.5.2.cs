/*
 * Collects facts about a remote Linux host by running shell and kubectl commands through Connector
 * and parsing their text or JSON output into the shared _info object. The constructor checks the
 * config, records the connection identity in _info and picks a connector. InitializationCallback
 * fills OS, kernel, distro, system and memory/CPU data in a fixed order, then returns _info as
 * JSON. Process data comes from /proc in batches of 500 PIDs. The Kubernetes methods build pod,
 * container, volume and node records, skip UIDs already stored, and append the new ones after the
 * records _info already holds, so repeated runs accumulate.
 */
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.Contracts;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.AssetType.Ssh.Network;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.DataModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;
using Newtonsoft.Json.Linq;
using Item = GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods.Item;
using Container = GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods.Container;
using Volume = GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods.Volume;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.NodeStats;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Pods;
using GartaTro.AssetType.Ssh.Resources;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region Adaptor methods

        private readonly Dictionary<string, bool> _existingFiles = new Dictionary<string, bool>(); //Cache file system
        private readonly Dictionary<string, bool> _installedCommands = new Dictionary<string, bool>(); //Cache command search results
        /// <summary>
        /// Every remote command below goes through this connector. As a get-only property it can
        /// only be assigned in the constructor.
        /// </summary>
        private ISshConnector Connector { get; }

        /// <summary>
        /// Intialize a new instance Ssh Adaptor
        /// </summary>
        /// <param name="assetType">The base implementation of the asset type</param>
        public SshAdaptor(IAssetTypeInformation assetType, SshConfig config, ISshConnector conn) : base(assetType)
        {
            // Host and User must be non-blank and Password non-null. The checks run before _info
            // or a connector is built; Port is copied without a check.
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.User, nameof(config.User));
            Enforce.NotNull(config.Password, nameof(config.Password));

            // At this point _info holds only the connection identity; the Fill and RunKubernetes
            // methods add everything else later.
            _info = new SshInformation
            {
                Host = config.Host,
                Port = config.Port,
                User = config.User
            };
            _config = config;
            TargetFolder = "Collection";
            // A supplied connector is used as is. Only when conn is null is an SshConnector built
            // from the trace, the config and the session telemetry, if there is a session.
            Connector = conn ?? new SshConnector(Trace, config,Session?.Telemetry);
            Trace.Debug("New instance of SshAdaptor created.");
        }

        /// <summary>
        /// Passes a null connector, so this overload always gets the default SshConnector.
        /// </summary>
        public SshAdaptor(IAssetTypeInformation assetType, SshConfig config) : this(assetType, config, null)
        {
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Runs the five initialization steps one after another, each with its own slice of
        /// progress, and returns a JSON snapshot of _info. That snapshot includes the connection
        /// fields set in the constructor.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The count 5 matches the five NextStepProgress calls below, one per Fill method;
            // adding or removing a step means changing this number too.
            var initProgress = new StepProgressHandler(progress, 5, Trace);
            await FillOperatingSystem(initProgress.NextStepProgress(Language.GetOSName_Step), cancellationToken);
            await FillKernelInformation(initProgress.NextStepProgress(), cancellationToken);
            await FillDistroInformation(initProgress.NextStepProgress(), cancellationToken);
            await FillSystemInformation(initProgress.NextStepProgress(), cancellationToken);
            await FillMemoryAndCpuInformation(initProgress.NextStepProgress(), cancellationToken);
            initProgress.Complete();
            return JObject.FromObject(_info);
        }


        #endregion


        #region Methods

        #region RunningProcesses

        /// <summary>
        /// Lists every numeric /proc entry, then fetches stat, io and statm for up to 500 PIDs per
        /// command. It parses each PID's block into an SshRunningProcess and stores the ordered
        /// list in _info.RunningProcesses.
        /// </summary>
        private async Task FillRunningProcesses(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            List<SshRunningProcess> runningProcesses = new List<SshRunningProcess>();

            //Get the running PID's
            var pageSize = await GetPageSize(progress, cancellationToken);
            // The case pattern skips names that are empty or contain any non-digit, so only PID
            // directories are echoed, one per line; entries such as self or cpuinfo are dropped.
            const string allPidsCmd = "for f in $(ls /proc); do case $f in ''|*[!0-9]*) ;; *) echo $f; esac; done";
            var pidStr = await Connector.ExecuteCommand(allPidsCmd, progress, cancellationToken);
            // With no PID list the method returns before the final assignment, so
            // _info.RunningProcesses keeps whatever it held before.
            if (string.IsNullOrWhiteSpace(pidStr))
            {
                return;
            }
            // Output that ends in a newline leaves an empty last element. It only adds a trailing
            // space to a joined batch, which the shell for-loop ignores.
            string[] pids = pidStr.Split('\n');
            // Batches bound the length of each command line: for 1200 PIDs the offsets are 0, 500
            // and 1000, giving batches of 500, 500 and 200.
            for (int offset = 0; offset < pids.Length; offset = offset + 500)
            {
                IEnumerable<string> current500Pids = pids.Skip(offset).Take(500);
                string current500PidsStr = string.Join(" ", current500Pids);
                // Each readable file is preceded by a marker line, and every PID's block ends with
                // DONE. The -r tests leave out files that are missing or unreadable, for example
                // when the process has exited.
                const string procCmd = "for p in {0}; do " +
                                        "if [ -r /proc/$p/stat ]; then echo PROCSTAT; cat /proc/$p/stat; fi; " +
                                        "if [ -r /proc/$p/io ]; then echo PROCIO; cat /proc/$p/io; fi; " +
                                        "if [ -r /proc/$p/statm ]; then echo PROCSTATM; cat /proc/$p/statm; fi; " +
                                        "echo DONE; done";
                var cmd = string.Format(procCmd, current500PidsStr);
                // pidStr is reused to hold this batch's output.
                pidStr = await Connector.ExecuteCommand(cmd, progress, cancellationToken);
                if (string.IsNullOrWhiteSpace(pidStr))
                {
                    // An empty reply for a batch is skipped, and the remaining batches are still
                    // processed.
                    continue;
                }
                // Splitting on DONE plus newline gives one entry per PID. A PID with no readable
                // files leaves an empty piece, which RemoveEmptyEntries drops.
                string[] procStats = pidStr.Split(new[] { "DONE\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string statEntry in procStats)
                {
                    // Marker lines are whole elements after this split, so Array.IndexOf finds
                    // them by exact match, and the data line follows each marker.
                    string[] stat = statEntry.Split('\n');
                    // These defaults stay when a section is missing. A failed TryParse also writes
                    // 0 to its out value, so a bad field still yields a process record with 0
                    // instead of skipping it.
                    uint id = 0;
                    string name = string.Empty;
                    ulong pageFaults = 0;
                    ulong pagesInMemory = 0;
                    ulong pagesSwapped = 0;
                    ulong readBytes = 0;
                    ulong writeBytes = 0;

                    try
                    {
                        var procStatPos = Array.IndexOf(stat, "PROCSTAT");
                        if (procStatPos > -1)
                        {
                            // Split on spaces, index 0 is the PID and index 1 the parenthesised
                            // name. In /proc/[pid]/stat, indexes 13 and 14 are utime and stime,
                            // and index 12 is the field just before them.
                            string[] procStat = stat[procStatPos + 1].Split(' ');
                            if (!uint.TryParse(procStat[0], out id))
                            {
                                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statEntry);
                            }
                            // Strips the parentheses, so "(bash)" becomes "bash".
                            name = procStat[1].Replace("(", "").Replace(")", "");
                            if (!ulong.TryParse(procStat[12], out pageFaults))
                            {
                                Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat: {1}", id, statEntry));
                            }
                            if (!ulong.TryParse(procStat[13], out pagesInMemory))
                            {
                                Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat: {1}", id, statEntry));
                            }
                            if (!ulong.TryParse(procStat[14], out pagesSwapped))
                            {
                                Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat: {1}", id, statEntry));
                            }
                        }
                        else
                        {
                            // With no stat section, id stays 0 and name stays empty, but the
                            // record is still added below.
                            Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat (PROCSTAT): {1}", id, statEntry));
                        }
                        // /proc/[pid]/io is often unreadable for other users' processes; then the
                        // section is absent and both byte counts stay 0.
                        var procIoPos = Array.IndexOf(stat, "PROCIO");
                        if (procIoPos > -1)
                        {
                            const string readBytesKey = "read_bytes:";
                            const string writeBytesKey = "write_bytes:";
                            // The keys include the colon as printed in the io file;
                            // ParseStringValue returns the matching value from the entry's lines.
                            var readBytesStr = ParseStringValue(stat, readBytesKey);
                            if (string.IsNullOrWhiteSpace(readBytesStr) || !ulong.TryParse(readBytesStr, out readBytes))
                            {
                                Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat: {1}", id, statEntry));
                            }
                            var writeBytesStr = ParseStringValue(stat, writeBytesKey);
                            if (string.IsNullOrWhiteSpace(writeBytesStr) || !ulong.TryParse(writeBytesStr, out writeBytes))
                            {
                                Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat: {1}", id, statEntry));
                            }
                        }
                        else
                        {
                            Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat (PROCIO): {1}", id, statEntry));
                        }
                        var procStatmPos = Array.IndexOf(stat, "PROCSTATM");
                        ulong memory = 0;
                        if (procStatmPos > -1)
                        {
                            ulong memoryInPages;
                            // In statm, index 1 is the resident set size counted in pages.
                            string[] procStatm = stat[procStatmPos + 1].Split(' ');
                            if (!ulong.TryParse(procStatm[1], out memoryInPages))
                            {
                                Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat: {1}", id, statEntry));
                            }
                            // Converts pages to memory using the page size fetched at the start:
                            // 2500 resident pages times a page size of 4096 gives 10,240,000.
                            memory = memoryInPages * pageSize;
                        }
                        else
                        {
                            Trace.Warn(string.Format("Unexpected format of /proc/{0}/stat (PROCSTATM): {1}", id, statEntry));
                        }
                        // CpuTime is the sum of stat indexes 13 and 14. PageFaults is cast to
                        // uint, so in the default unchecked context a value above uint.MaxValue
                        // wraps around.
                        runningProcesses.Add(
                            new SshRunningProcess()
                            {
                                CpuTime = pagesInMemory + pagesSwapped,
                                Name = name,
                                Id = id,
                                PageFaults = (uint)pageFaults,
                                ReadBytes = readBytes,
                                WriteBytes = writeBytes,
                                Memory = memory
                            });
                    }
                    catch (Exception ex)
                    {
                        // Any exception, such as an IndexOutOfRangeException from a stat line with
                        // fewer than 15 fields, drops only this entry; the loop moves on to the
                        // next PID.
                        Trace.Error("Error on FillRunningProcesses. Proc stat: {stat}", ex);
                    }
                }

            }
            // Replaces the whole list with the result of OrderProcesses over all batches collected
            // in this run.
            _info.RunningProcesses = OrderProcesses(runningProcesses);

        }
        #endregion

        #region Kubernetes

        /// <summary>
        /// Fetches all pods and persistent volumes as JSON and builds pod, container and volume
        /// records for pods whose UID is not yet stored. Returns the merged pod list, or null when
        /// the pod output is blank or has no items; in those cases the stored lists are left
        /// untouched.
        /// </summary>
        private async Task<List<KubernetesPodAndContainers>> RunKubernetesPodsContainersAndVolumesCommands( string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - START Collecting Pods, Containers and Volumes information for host " + this._config.Host + "...");
            // Kubectl Get Pods command to get all pods information in json format
            const string kubectlPodsCmd = "kubectl get pods --all-namespaces -o json | jq -c";
            // Each kubectl call is given 30 seconds. jq -c prints the JSON compactly, so the
            // command needs jq on the remote host.
            var jsonPodsOutput = await Connector.ExecuteCommand(kubectlPodsCmd, progress, cancellationToken, timeoutInSeconds: 30);

            // Kubectl Get PersistentVolume command to get all persistent volumes information in json format
            const string kubectlStorageCmd = "kubectl get PersistentVolume --all-namespaces -o json | jq -c";
            // This runs before the pod output is checked, so it is executed even when the pod call
            // returns nothing.
            var jsonStorageOutput = await Connector.ExecuteCommand(kubectlStorageCmd, progress, cancellationToken, timeoutInSeconds: 30);

            if (string.IsNullOrWhiteSpace(jsonPodsOutput))
            {
                return null;
            }

            var currentNodeName = "";
            // Until the first node-stats fetch, volume helpers receive this empty root rather than
            // null.
            var sourceNodeStats = new KubernetesNodeStatsRoot();
            // Blank volume output gives null, and null is passed on to the capacity helper.
            var persistentVolumes = string.IsNullOrWhiteSpace(jsonStorageOutput)? null : JsonConvert.DeserializeObject<KubernetesPersistentVolumesRoot>(jsonStorageOutput);
            var podRoot = JsonConvert.DeserializeObject<DataModel.Kubernetes.Pods.KubernetesPodsRoot>(jsonPodsOutput);

            if (podRoot?.Items != null)
            {
                var finalPodsContainerList = new List<KubernetesPodAndContainers>();
                var volumesList = new List<KubernetesVolume>();
                foreach (Item sourcePod in podRoot.Items)
                {

                    // A pod whose UID matches a stored one, ignoring case, is skipped, so a
                    // repeated run adds no duplicates. PodsAndContainers is read without a null
                    // fallback here and below, so it must already be a list.
                    if (_info.KubernetesInformation.PodsAndContainers.Any(x =>
                            x.UID.Equals(sourcePod.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        Trace.Log(LogLevel.Important,"SshAdapter.Kubernetes - detected this item " + sourcePod.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - starting to build Pod " + sourcePod.Metadata?.Name);

                    // Build Kubernetes Pod Object and fill in all attributes required
                    var newPod = new KubernetesPodAndContainers();
                    newPod.PodName = sourcePod.Metadata?.Name;
                    newPod.UID = sourcePod.Metadata?.Uid;
                    newPod.Cluster = clusterIp;
                    newPod.NameSpace = sourcePod.Metadata?.Namespace;
                    newPod.NodeName = sourcePod.Spec?.NodeName;
                    newPod.HostName = sourcePod.Spec?.Hostname;
                    newPod.Phase = sourcePod.Status.Phase;
                    newPod.HostIp = sourcePod.Status?.HostIP;
                    newPod.PodIp = sourcePod.Status?.PodIP;
                    newPod.QosClass = sourcePod.Status?.QosClass;
                    newPod.DnsPolicy = sourcePod.Spec?.DnsPolicy;
                    newPod.RestartPolicy = sourcePod.Spec?.RestartPolicy;
                    newPod.SchedulerName = sourcePod.Spec?.SchedulerName;
                    // A missing spec or priority gives 0.
                    newPod.Priority = sourcePod.Spec?.Priority ?? 0;
                    newPod.PriorityClassName = sourcePod.Spec?.PriorityClassName;
                    newPod.CreationTimeStamp = sourcePod.Metadata?.CreationTimestamp;
                    newPod.StartTime = sourcePod.Status?.StartTime;
                    // The four condition flags are read from the same Conditions list by condition
                    // type name.
                    newPod.IsInitialized = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "Initialized");
                    newPod.IsReady = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "Ready");
                    newPod.AreContainersReady = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "ContainersReady");
                    newPod.IsPodScheduled = KubernetesHelpers.GetConditionStatus(sourcePod.Status?.Conditions, "PodScheduled");
                    newPod.Volumes = sourcePod.Spec?.Volumes;
                    newPod.Containers = new List<KubernetesContainer>();

                    if (sourcePod.Spec?.Containers != null)
                        foreach (Container sourceContainer in sourcePod.Spec.Containers)
                        {
                            var newContainer = new KubernetesContainer();
                            newContainer.ContainerName = sourceContainer.Name;
                            newContainer.PodName = newPod.PodName;
                            newContainer.NodeName = newPod.NodeName;
                            newContainer.HostName = newPod.HostName;
                            newContainer.Cluster = clusterIp;
                            newContainer.Image = sourceContainer.Image;
                            newContainer.ImagePullPolicy = sourceContainer.ImagePullPolicy;
                            // CPU limits go through GetIntFromString, while CPU requests keep
                            // their raw string. Memory values are converted by the helper using
                            // the Mi and B unit arguments.
                            newContainer.CpuLimit = KubernetesHelpers.GetIntFromString(sourceContainer.Resources?.Limits?.Cpu);
                            newContainer.CpuRequests = sourceContainer.Resources?.Requests?.Cpu;
                            newContainer.MemoryLimitBytes = KubernetesHelpers.GetSizeValueFromString(sourceContainer.Resources?.Limits?.Memory, StorageSizeUnit.Mi, StorageSizeUnit.B);
                            newContainer.MemoryRequestsBytes = KubernetesHelpers.GetSizeValueFromString(sourceContainer.Resources?.Requests?.Memory, StorageSizeUnit.Mi, StorageSizeUnit.B);
                            newPod.Containers.Add(newContainer);
                        }

                    // Node stats are fetched again only when the node name differs from the
                    // previous pod's. Pods on nodes A, A, B, A cause three fetches, and the second
                    // A-pod reuses the first fetch.
                    if (!string.Equals(currentNodeName, newPod?.NodeName))
                    {
                        currentNodeName = newPod.NodeName;
                        // Command to get the node stats so that later we can fetch the storage
                        var nodeCommand = "kubectl get --raw '/api/v1/nodes/" + (newPod?.NodeName ?? string.Empty).Replace("'", "'\\''") + "/proxy/stats/summary'";
                        var nodeStatsOutput = await Connector.ExecuteCommand(nodeCommand, progress, cancellationToken, timeoutInSeconds: 30);
                        // Blank output sets the stats to null, and they stay null for the
                        // following pods on the same node.
                        sourceNodeStats = string.IsNullOrWhiteSpace(nodeStatsOutput) ? null : JsonConvert.DeserializeObject<KubernetesNodeStatsRoot>(nodeStatsOutput);

                    }

                    // Scan for storage of the pod.
                    if (sourcePod.Spec?.Volumes != null)
                        foreach (Volume sourceVolume in sourcePod.Spec.Volumes)
                        {
                            var newVolume = new KubernetesVolume();
                            newVolume.VolumeName = sourceVolume?.Name;
                            newVolume.PodName = sourcePod.Metadata?.Name;
                            newVolume.NodeName = sourcePod.Spec?.NodeName;
                            newVolume.Cluster = clusterIp;
                            newVolume.VolumeType = sourceVolume?.VolumeType;
                            // Each capacity is computed from the pod's volume, the current node
                            // stats and the pod name; total capacity also uses the persistent
                            // volume list.
                            newVolume.TotalCapacityBytes = KubernetesHelpers.GetVolumesTotalCapacityBytes(sourceVolume, sourceNodeStats, persistentVolumes, newVolume.PodName);
                            newVolume.AvailableCapacityBytes = KubernetesHelpers.GetVolumesAvailableCapacityBytes(sourceVolume, sourceNodeStats, newVolume.PodName);
                            newVolume.UsedCapacityBytes = KubernetesHelpers.GetVolumesUsedCapacityBytes(sourceVolume, sourceNodeStats, newVolume.PodName);
                            volumesList.Add(newVolume);
                        }

                    finalPodsContainerList.Add(newPod);
                }
                // The stored pod and volume lists are replaced with their earlier items followed
                // by those built in this run.
                finalPodsContainerList.InsertRange(0, _info.KubernetesInformation.PodsAndContainers);
                // Volumes falls back to an empty sequence when unset, so the new list is the
                // earlier volumes followed by this run's.
                volumesList.InsertRange(0, _info.KubernetesInformation.Volumes ?? Enumerable.Empty<KubernetesVolume>());
                _info.KubernetesInformation.PodsAndContainers = finalPodsContainerList;
                _info.KubernetesInformation.Volumes = volumesList;
                Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - END Collecting Pods, Containers and Volumes information for host " + this._config.Host + "...");
                // The returned list holds the earlier pods as well as the new ones, in the same
                // order as stored.
                return finalPodsContainerList;
            }

            // Reached when the JSON has no items; nothing in _info changes.
            return null;
        }

        /// <summary>
        /// Fetches all nodes as JSON and builds a KubernetesNode for each UID not yet stored. For
        /// each new node it runs one describe command, then appends the new nodes after the stored
        /// ones; blank output or no items leaves the stored nodes untouched.
        /// </summary>
        private async Task RunKubernetesNodeCommands( string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - START Collecting Node information for host " + this._config.Host + "...");
            // Kubectl Get Node command to get all nodes information in json format
            const string kubectlCmd = "kubectl get nodes --all-namespaces -o json";
            var jsonOutput = await Connector.ExecuteCommand(kubectlCmd, progress, cancellationToken, timeoutInSeconds: 30);

            // Returning here leaves _info.KubernetesInformation.Nodes as it was.
            if (string.IsNullOrWhiteSpace(jsonOutput))
            {
                return;
            }

            var nodeRoot = JsonConvert.DeserializeObject<KubernetesNodeRoot>(jsonOutput);

            if (nodeRoot?.Items != null)
            {
                var finalNodeList = new List<KubernetesNode>();

                foreach (DataModel.Kubernetes.Nodes.Item sourceNode in nodeRoot.Items)
                {

                    // Same UID rule as for pods, ignoring case. Nodes must already be a list,
                    // because it is read without a null check.
                    if (_info.KubernetesInformation.Nodes.Any(x =>
                            x.UID.Equals(sourceNode.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - detected this item " + sourceNode.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - starting to build node " + sourceNode.Metadata?.Name);

                    // Build Kubernetes Node Object and fill in all attributes required
                    var newNode = new KubernetesNode();
                    newNode.NodeName = sourceNode.Metadata?.Name;
                    newNode.UID = sourceNode.Metadata?.Uid;
                    newNode.Cluster = clusterIp;
                    newNode.MachineId = sourceNode.Status?.NodeInfo?.MachineID;
                    newNode.Os = sourceNode.Status?.NodeInfo?.OperatingSystem;
                    newNode.OsImage = sourceNode.Status?.NodeInfo?.OsImage;
                    newNode.SystemUUID = sourceNode.Status?.NodeInfo?.SystemUUID;
                    newNode.Architecture = sourceNode.Status?.NodeInfo?.Architecture;
                    newNode.KubletVersion = sourceNode.Status?.NodeInfo?.KubeletVersion;
                    newNode.KubeProxyVersion = sourceNode.Status?.NodeInfo?.KubeProxyVersion;
                    newNode.ContainerRunTimeVersion = sourceNode.Status?.NodeInfo?.ContainerRuntimeVersion;
                    newNode.MachineId = sourceNode.Status?.NodeInfo?.MachineID;
                    newNode.PodCIDRs = sourceNode.Spec?.PodCIDR;
                    newNode.CreationTimeStamp = sourceNode.Metadata?.CreationTimestamp;
                    // Counts fall back to 0 when a list is absent, and ProviderId falls back to
                    // "N/A".
                    newNode.ImagesNumber = sourceNode.Status?.Images?.Count ?? 0;
                    newNode.VolumesInUse = sourceNode.Status?.VolumesInUse?.Count ?? 0;
                    newNode.VolumesAttached = sourceNode.Status?.VolumesAttached?.Count ?? 0;
                    newNode.ProviderId = sourceNode.Spec?.ProviderId ?? "N/A";
                    // Addresses are looked up by their type name, one for InternalIP and one for
                    // ExternalIP.
                    newNode.InternalIp = KubernetesHelpers.GetAddress(sourceNode.Status?.Addresses, "InternalIP");
                    newNode.ExternalIp = KubernetesHelpers.GetAddress(sourceNode.Status?.Addresses, "ExternalIP");
                    newNode.Ipv4Address = sourceNode.Metadata?.Annotations?.ProjectcalicoOrgIPv4Address;
                    newNode.IsNodeReady = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "Ready");
                    newNode.HasDiskPressure = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "DiskPressure");
                    newNode.HasPIDPressure = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "PidPressure");
                    newNode.HasMemoryPressure = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "MemoryPressure");
                    newNode.HasNetworkUnavailable = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "NetworkUnavailable");
                    newNode.Role = KubernetesHelpers.GetNodeRole(sourceNode.Metadata?.Labels);
                    newNode.TotalImagesSizeBytes = KubernetesHelpers.GetAllImageSizeBytes(sourceNode.Status?.Images);
                    // The capacity and allocatable CPU strings are turned into CPU counts from
                    // their millicore form.
                    newNode.TotalCpu = KubernetesHelpers.GetCpuCountFromMillicoreValue(sourceNode.Status?.Capacity?.Cpu);
                    newNode.AllocatableCpu = KubernetesHelpers.GetCpuCountFromMillicoreValue(sourceNode.Status?.Allocatable?.Cpu);
                    // Memory is converted with Ki as the source unit, while ephemeral storage is
                    // passed with B as both source and target unit.
                    newNode.TotalMemoryBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Capacity.Memory, StorageSizeUnit.Ki, StorageSizeUnit.B);
                    newNode.AllocatableMemoryBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Allocatable?.Memory, StorageSizeUnit.Ki, StorageSizeUnit.B);
                    newNode.TotalEphemeralStorageBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Capacity?.EphemeralStorage, StorageSizeUnit.B, StorageSizeUnit.B);
                    newNode.AllocatableEphemeralStorageBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Allocatable?.EphemeralStorage, StorageSizeUnit.B, StorageSizeUnit.B);

                    Trace.Log(LogLevel.Important, "Running kubectl describe node command ...");
                    // One describe call runs per new node, one after another, each with its own
                    // 30-second limit. Blank output leaves NonTerminatedPods at its default.
                    var nodeDescribeStr = await Connector.ExecuteCommand(KubernetesConstants.GetSshKubernetesDescribeNodeCommand(newNode.NodeName), progress, cancellationToken, timeoutInSeconds: 30);
                    if (!string.IsNullOrWhiteSpace(nodeDescribeStr))
                    {
                        newNode.NonTerminatedPods = KubernetesHelpers.GetNonTerminatedNodes(nodeDescribeStr);
                    }

                    finalNodeList.Add(newNode);
                }
                // The stored node list is replaced with its earlier nodes followed by this run's.
                finalNodeList.InsertRange(0, _info.KubernetesInformation.Nodes);
                // The stored list becomes the earlier nodes followed by the nodes built in this
                // run.
                _info.KubernetesInformation.Nodes = finalNodeList;
                Trace.Log(LogLevel.Important, "SshAdapter.Kubernetes - END Collecting Node information for host " + this._config.Host + "...");
            }
        }

        #endregion
        #endregion
    }
}
