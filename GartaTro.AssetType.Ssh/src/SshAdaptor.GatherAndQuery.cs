/*
 * Collects a host's inventory over SSH into one shared SshInformation object (_info) and hands it
 * out as JSON or as collection files. InitializationCallback must run first: it calls the
 * operating-system, kernel, distro, system and memory/CPU steps in order and returns a snapshot.
 * QueryAsync(progress, token) then adds GPU, optional Kubernetes and installed-app data, network,
 * processes, virtual machines and devices to the same object, and derives IsVirtual. Every remote
 * command goes through Connector, and privileged ones are built by CommandFactory. A separate
 * QueryAsync overload samples GPU performance repeatedly until a deadline, retrying a limited
 * number of failures.
 */
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.Configuration;
using SshConfig = GartaTro.AssetType.Ssh.Configuration.SshConfig;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.Exceptions;
using GartaTro.AssetType.Ssh.Factories;
using GartaTro.AssetType.Ssh.Factories.Impl;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.Ssh.Client;
using GartaTro.Ssh.Client.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.Nodes;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Runs a set of commands to collect Kubernetes information from the node
        /// </summary>
        private async Task RunKubernetesNodeCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - START Collecting Node information for host " + _config.Host + "...");

            // Lists every node as JSON with an elevated command, keeping error output in the
            // result.
            var nodesResult = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand("kubectl get nodes --all-namespaces -o json", SshCommandOptions.None, 30),
                progress,
                cancellationToken);
            // Empty output leaves the existing node list untouched and skips the end-of-collection
            // log.
            if (string.IsNullOrWhiteSpace(nodesResult))
            {
                return;
            }

            // The JSON is mapped onto KubernetesNodeRoot; a null root or a missing Items list
            // means no nodes are built.
            var kubernetesNodeRoot = JsonConvert.DeserializeObject<KubernetesNodeRoot>(nodesResult);
            if (kubernetesNodeRoot?.Items != null)
            {
                var finalNodeList = new List<KubernetesNode>();

                foreach (var sourceNode in kubernetesNodeRoot.Items)
                {
                    // Nodes whose UID is already in _info, compared ignoring case, are not built
                    // again, so a second pass over the same cluster adds no duplicates to
                    // finalNodeList.
                    if (_info.KubernetesInformation.Nodes.Any(node => node.UID.Equals(sourceNode.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                    {
                        Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - detected this item " + sourceNode.Metadata?.Uid + " was already scanned ... skipping ");
                        continue;
                    }

                    Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - starting to build node " + sourceNode.Metadata?.Name);

                    #region Build Node

                    // Every source field is read through null-conditional access, so a node
                    // missing its metadata, spec or nodeInfo section yields null properties
                    // instead of throwing.
                    var newNode = new KubernetesNode
                    {
                        NodeName = sourceNode.Metadata?.Name,
                        UID = sourceNode.Metadata?.Uid,
                        Cluster = clusterIp,
                        MachineId = sourceNode.Status?.NodeInfo?.MachineID,
                        Os = sourceNode.Status?.NodeInfo?.OperatingSystem,
                        OsImage = sourceNode.Status?.NodeInfo?.OsImage,
                        SystemUUID = sourceNode.Status?.NodeInfo?.SystemUUID,
                        Architecture = sourceNode.Status?.NodeInfo?.Architecture,
                        KubletVersion = sourceNode.Status?.NodeInfo?.KubeletVersion,
                        KubeProxyVersion = sourceNode.Status?.NodeInfo?.KubeProxyVersion,
                        ContainerRunTimeVersion = sourceNode.Status?.NodeInfo?.ContainerRuntimeVersion,
                    };

                    newNode.MachineId = sourceNode.Status?.NodeInfo?.MachineID;
                    newNode.PodCIDRs = sourceNode.Spec?.PodCIDR;
                    newNode.CreationTimeStamp = sourceNode.Metadata?.CreationTimestamp;
                    // Missing image or volume lists count as 0 rather than failing the node.
                    newNode.ImagesNumber = sourceNode.Status?.Images?.Count ?? default(int);
                    newNode.VolumesInUse = sourceNode.Status?.VolumesInUse?.Count ?? default(int);
                    newNode.VolumesAttached = sourceNode.Status?.VolumesAttached?.Count ?? default(int);
                    // A node without a provider ID gets the literal "N/A", so this field is never
                    // null.
                    newNode.ProviderId = sourceNode.Spec?.ProviderId ?? "N/A";
                    // Addresses are picked from the status address list by their type name, once
                    // for the internal address and once for the external one.
                    newNode.InternalIp = KubernetesHelpers.GetAddress(sourceNode.Status?.Addresses, "InternalIP");
                    newNode.ExternalIp = KubernetesHelpers.GetAddress(sourceNode.Status?.Addresses, "ExternalIP");
                    newNode.Ipv4Address = sourceNode.Metadata?.Annotations?.ProjectcalicoOrgIPv4Address;
                    // Each pressure or readiness flag is read from the condition with the given
                    // type name in the status conditions list.
                    newNode.IsNodeReady = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "Ready");
                    newNode.HasDiskPressure = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "DiskPressure");
                    newNode.HasPIDPressure = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "PidPressure");
                    newNode.HasMemoryPressure = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "MemoryPressure");
                    newNode.HasNetworkUnavailable = KubernetesHelpers.GetConditionStatus(sourceNode.Status?.Conditions, "NetworkUnavailable");
                    newNode.Role = KubernetesHelpers.GetNodeRole(sourceNode.Metadata?.Labels);
                    newNode.TotalImagesSizeBytes = KubernetesHelpers.GetAllImageSizeBytes(sourceNode.Status?.Images);
                    // Capacity and allocatable CPU go through the same millicore conversion, so
                    // the two values are comparable.
                    newNode.TotalCpu = KubernetesHelpers.GetCpuCountFromMillicoreValue(sourceNode.Status?.Capacity?.Cpu);
                    newNode.AllocatableCpu = KubernetesHelpers.GetCpuCountFromMillicoreValue(sourceNode.Status?.Allocatable?.Cpu);
                    // Memory is parsed with StorageSizeUnit.KiB passed in, while ephemeral storage
                    // below uses the helper's default unit.
                    newNode.TotalMemoryBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Capacity?.Memory, StorageSizeUnit.KiB);
                    newNode.AllocatableMemoryBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Allocatable?.Memory, StorageSizeUnit.KiB);
                    newNode.TotalEphemeralStorageBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Capacity?.EphemeralStorage);
                    newNode.AllocatableEphemeralStorageBytes = KubernetesHelpers.GetNodeItemSizeFromString(sourceNode.Status?.Allocatable?.EphemeralStorage);

                    Trace.Log(LogLevel.Info, "Running kubectl describe node command ...");
                    // Runs one extra remote command per new node, so collection time grows with
                    // the number of nodes; the node name built above supplies the target.
                    var nodeResult = await Connector.ExecuteCommand(
                        CommandFactory.CreateElevatedCommand(
                            KubernetesConstants.GetSshKubernetesDescribeNodeCommand(newNode.NodeName),
                            SshCommandOptions.None, 30),
                        progress,
                        cancellationToken);
                    // When the describe output is blank, NonTerminatedPods keeps whatever value a
                    // new KubernetesNode starts with.
                    if (!string.IsNullOrWhiteSpace(nodeResult))
                    {
                        newNode.NonTerminatedPods = KubernetesHelpers.GetNonTerminatedNodes(nodeResult);
                    }

                    #endregion

                    finalNodeList.Add(newNode);
                }

                // Appends the nodes built in this pass to the node list on _info instead of
                // replacing it.
                _info.KubernetesInformation.Nodes = _info.KubernetesInformation.Nodes.Concat(finalNodeList).ToList();

                Trace.Log(LogLevel.Info, "SshAdapter.Kubernetes - END Collecting Node information for host " + _config.Host + "...");
            }
        }

        /// <summary>
        /// The single path for executing remote commands, created in the constructor from the
        /// supplied or default wrapper factory.
        /// </summary>
        private ISshConnectorWrapper Connector { get; }
        private ISshCommandFactory CommandFactory { get; }
        private readonly Dictionary<string, bool> _existingFiles = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> _installedCommands = new Dictionary<string, bool>();

        /// <summary>
        /// Rejects a null config, a blank host or username, and a null password; an empty password
        /// passes, since the password is only checked for null.
        /// </summary>
        public SshAdaptor(IAssetTypeInformation assetType, SshConfig config, ISshConnector connector, ISshConnectorWrapperFactory factory = null)
            : base(assetType)
        {
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.Host, nameof(config.Host));
            Enforce.NotNull(config, nameof(config));
            Enforce.NotNullOrWhitespace(config.SshUsername, nameof(config.SshUsername));
            Enforce.NotNull(config.SshPassword, nameof(config.SshPassword));
            // _info starts with the connection details only; later query steps add everything else
            // to this same instance.
            _info = new SshInformation
            {
                Host = config.Host,
                Port = config.Port,
                User = config.SshUsername
            };
            _config = config;

            TargetFolder = "Collection";

            // ElevationMethod is matched to the enum by name, ignoring case; a null or
            // unrecognised value falls back to None instead of failing construction.
            if (!Enum.TryParse(config.ElevationMethod, true, out ElevationMethod elevation))
            {
                elevation = ElevationMethod.None;
            }

            // The client library has its own SshConfig type, so connection and su settings are
            // copied across along with the parsed elevation method.
            var cfg = new GartaTro.Ssh.Client.SshConfig
            {
                Host = config.Host,
                Port = config.Port,
                ElevationMethod = elevation,
                SshUsername = config.SshUsername,
                SshPassword = config.SshPassword,
                SuUsername = config.SuUsername,
                SuPassword = config.SuPassword,
                ConnectionTimeout = config.ConnectionTimeout,
            };

            // Commands are built from the client config, so they use the elevation method resolved
            // above.
            CommandFactory = SshCommandFactory.CreateFactory(cfg);
            // A caller-supplied factory takes precedence; without one the default
            // SshConnectorWrapperFactory wraps the given connector and this adaptor's Trace.
            Connector = (factory ?? new SshConnectorWrapperFactory()).Create(
                config,
                connector,
                this.Trace,
                Session?.Telemetry);

            Trace.Debug("New instance of SshAdaptor created.");
        }

        /// <summary>
        /// Passes null for both the connector and the wrapper factory, so the default wrapper
        /// factory is used.
        /// </summary>
        public SshAdaptor(IAssetTypeInformation assetType, SshConfig config)
            : this(assetType, config, null, null)
        { }

        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Five progress steps, one for each Fill call that follows; only the first has a named
            // step label.
            var initProgress = new StepProgressHandler(progress, 5, Trace);

            await FillOperatingSystem(initProgress.NextStepProgress(Language.GetOSName_Step), cancellationToken);
            await FillKernelInformation(initProgress.NextStepProgress(), cancellationToken);
            await FillDistroInformation(initProgress.NextStepProgress(), cancellationToken);
            await FillSystemInformation(initProgress.NextStepProgress(), cancellationToken);
            await FillMemoryAndCpuInformation(initProgress.NextStepProgress(), cancellationToken);

            initProgress.Complete();

            // JObject.FromObject serialises _info as it is now, so data added later by QueryAsync
            // is not in this result.
            return JObject.FromObject(_info);
        }

        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Collecting Configuration...");

            // The full query result is written as a single TargetInfo.json manifest entry.
            var info = await QueryAsync<SshInformation>(progress, cancellationToken);

            await consumer.Add(await MakeManifestEntry<TempFile>("TargetInfo.json", JObject.FromObject(info)), cancellationToken);

            Trace.Debug("Configuration Collected successfully.");
        }

        /// <summary>
        /// Executes a command and gathers the results to save them to files.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        public async Task GatherAsync(ISshCommand command, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Both the command and its text must be non-blank, so the file name below is always
            // the command text followed by ".txt".
            Enforce.NotNull(command, nameof(command));
            Enforce.NotNullOrWhitespace(command.Command, nameof(command.Command));

            Trace.Debug("Executing command " + command.Command + "...");
            var result = await QueryAsync<string>(command, progress, cancellationToken);
            // An empty result produces a warning and no manifest entry, but the method still logs
            // success.
            if (!string.IsNullOrEmpty(result))
            {
                await consumer.Add(await MakeManifestEntry<TempFile>(string.IsNullOrWhiteSpace(command.Command) ? "response.txt" : command.Command + ".txt", result), cancellationToken);
            }
            else
            {
                Trace.Warn("Command " + command.Command + " didn't return any response. Ignoring.");
            }

            Trace.Debug("Command executed successfully.");
        }

        /// <summary>
        /// Thin pass-through to Connector; unlike GatherAsync it only rejects null command text, so
        /// empty or whitespace commands reach the connector.
        /// </summary>
        public Task<string> QueryAsync(ISshCommand command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNull(command, nameof(command));
            Enforce.NotNull(command.Command, nameof(command.Command));

            return Connector.ExecuteCommand(command, progressReport, cancellationToken);
        }

        public async Task<SshInformation> QueryAsync(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            var queryProgress = new StepProgressHandler(progressReport, 9, Trace);

            // Telemetry is recorded only when a Session exists, and it includes the configured
            // elevation method name.
            Session?.Telemetry.AddEvent("GenericCollectionStats", $"An SSH collection started with '{_config.ElevationMethod}' Elevation Method");

            await FillGpuInformation(queryProgress.NextStepProgress(), cancellationToken);

            // Kubernetes data is collected when either the config flag or the named feature flag
            // is on.
            if (_config.IncludeKubernetes || Session?.Feature.IsEnabled("01_23_43073_RAPIDDISCOVERY_KUBERNETES") == true)
            {
                await FillKubernetesInformation(queryProgress.NextStepProgress(), cancellationToken);
            }
            else
            {
                // Skipped optional stages still advance the step counter, so later stages report
                // the same progress position either way.
                queryProgress.NextStep();
            }

            if (_config.IncludeInstalledApps)
            {
                await FillInstalledApps(queryProgress.NextStepProgress(), cancellationToken);
            }
            else
            {
                queryProgress.NextStep();
            }

            // Network information and the Oracle process count are assigned from return values,
            // while the other stages write into _info themselves.
            _info.NetworkInformation = await GatherNetworkInformationAsync(queryProgress.NextStepProgress(Language.GatherNetworkInformationAsync_Step), cancellationToken);
            _info.OracleProcessesCount = await GetOracleProcessesCount(queryProgress.NextStepProgress(), cancellationToken);
            await FillRunningProcesses(queryProgress.NextStepProgress(), cancellationToken);
            await FillVirtualMachines(queryProgress.NextStepProgress(), cancellationToken);
            await GetInternalGpuInformation(queryProgress.NextStepProgress(), cancellationToken);
            await FindDevices(queryProgress.NextStepProgress(), cancellationToken);

            // IsVirtual is only ever OR-ed, so a true value set earlier stays true; a null
            // ProductName or Manufacturer compares as false and adds nothing.
            _info.IsVirtual |= VirtualMachineModelStringPatterns.Any(pattern => _info.ProductName?.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) >= 0);
            _info.IsVirtual |= VirtualMachineManufacturerStringPatterns.Any(pattern => _info.Manufacturer?.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) >= 0);
            queryProgress.Complete();

            return _info;
        }

        public async Task<IEnumerable<GPUPerformanceHistory>> QueryAsync(SshPerformanceOptions options, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Debug("Collecting GPU performance data...");

            // A zero Duration takes one sample below whatever the Frequency, so only a nonzero
            // Duration is checked here.
            if (options.Duration != TimeSpan.Zero && options.Frequency > options.Duration)
            {
                throw new SshGpuPerformanceException("The frequency time cannot be greater than the duration of performance data collection");
            }

            var history = new List<GPUPerformanceHistory>();

            //For collections without duration, we fetch performance data just once
            if (options.Duration == TimeSpan.Zero)
            {
                var performance = await GetGpuPerformanceInformation(progressReport, cancellationToken);
                if (performance != null)
                {
                    history.Add(new GPUPerformanceHistory
                    {
                        PerformanceHistory = performance,
                        TimeStamp = DateTime.Now
                    });
                }

                return history;
            }

            // The deadline uses local wall-clock time, and the loop below stops at the first check
            // past it.
            var dueTime = DateTime.Now.Add(options.Duration);

            //For collections with duration, we fetch performance data while it's in the duration time period
            var estimatedFetchs = Math.Floor(dueTime.Subtract(DateTime.Now).TotalSeconds / options.Frequency.TotalSeconds);

            var unsuccessfulAttempts = 0;
            // The step count is the whole number of frequency intervals in the duration, e.g. 60 s
            // at 5 s gives 12; the real number of samples can differ because each round takes at
            // least one frequency interval.
            var stepProgressHandler = new StepProgressHandler(progressReport, (int)estimatedFetchs, Trace);

            var watch = new Stopwatch();
            while (DateTime.Now < dueTime)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // The stopwatch times only the sample, so the delay below can subtract it and
                    // keep rounds close to one frequency interval apart.
                    watch.Restart();
                    var performance = await GetGpuPerformanceInformation(stepProgressHandler.NextStepProgress(), cancellationToken);
                    watch.Stop();

                    if (performance != null)
                    {
                        // Each entry's timestamp is local time taken after the sample completes,
                        // not when it started.
                        history.Add(new GPUPerformanceHistory
                        {
                            PerformanceHistory = performance,
                            TimeStamp = DateTime.Now
                        });
                    }

                    // Any call that returns without throwing resets the failure counter, even when
                    // it yields no data, so only consecutive failures count toward the limit.
                    unsuccessfulAttempts = 0;
                }
                catch (OperationCanceledException)
                {
                    Trace.Error(Language.OperationCanceledException);
                    throw;
                }
                catch (SshAuthenticationException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // The limit is checked before incrementing, so with MaxUnsuccessfulAttempts of
                    // 3 the first three consecutive failures are tolerated and the fourth throws,
                    // with the cause kept as the inner exception.
                    if (unsuccessfulAttempts >= options.MaxUnsuccessfulAttempts)
                    {
                        string message = string.Format(Language.UnsuccessfulAttemptsException, unsuccessfulAttempts);
                        Trace.Error(message);

                        throw new SshGpuPerformanceException(message, ex);
                    }

                    Trace.Warn(Language.CollectPerformanceException);
                    unsuccessfulAttempts++;
                }

                // Waits out the remainder of the interval, e.g. frequency 5 s and a sample taking
                // 1.2 s gives a 3.8 s delay; a sample that takes longer than the frequency starts
                // the next one immediately, and the delay also observes cancellation.
                var span = options.Frequency - TimeSpan.FromMilliseconds(watch.ElapsedMilliseconds);
                await Task.Delay(span < TimeSpan.Zero ? TimeSpan.Zero : span, cancellationToken);
            }

            // Completion is reported only after the loop finishes normally; any exception leaves
            // progress incomplete.
            stepProgressHandler.Complete();

            return history;
        }
    }
}
