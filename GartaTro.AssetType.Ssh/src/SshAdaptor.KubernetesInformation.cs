/*
 * Gathers Kubernetes inventory for an SSH host by running elevated kubectl commands through
 * Connector and storing the parsed results on _info.KubernetesInformation.
 * FillKubernetesInformation drives the work: it first probes for kubectl and stops if the probe
 * fails, then creates a fresh SshKubernetesInformation and awaits each collection step in a fixed
 * order, giving each one its own named progress slot from a StepProgressHandler. The cluster IP is
 * looked up once and passed to every step, and the pods result is handed on to the persistent
 * volume claims step. CSI drivers are collected last; their specs are joined to storage capacity
 * records through the storage classes, and a parse failure there is logged rather than rethrown.
 */
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.Ssh.Client;
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.DataModel;
using System.Collections.Generic;
using GartaTro.Collector.Common.Progress;
using System.Linq;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using Newtonsoft.Json;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using DomainModels = GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiDrivers;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiStorageCapacity;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Runs the whole Kubernetes collection for one host. Each step is awaited before the next
        /// starts, so commands never overlap on the shared Connector. The kubectl probe is the only
        /// step whose result can end the sequence early.
        /// </summary>
        private async Task FillKubernetesInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            //Wrap the inner progress in a StepProgressHander 
            //This one is for Kubenetes information
            var kubernetesProgressStep = new StepProgressHandler(progress, 33, Trace);
            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - START gathering Kubernetes information for host {_config.Host} ...");
            // The probe gets the first progress slot, so progress still advances when the method
            // returns right after it.
            var isKubectlInstalled = await IsKubectlInstalled(kubernetesProgressStep.NextStepProgress("IsKubectlInstalled_Step"), cancellationToken);
            // Returning here leaves _info.KubernetesInformation as it was, so no Kubernetes
            // section is built for a host without kubectl.
            if (!isKubectlInstalled) { Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - kubectl is not installed on this host {_config.Host}. Not running any of the commands."); return; }
            // Created only after kubectl is confirmed. Every later step writes into this object,
            // and the CSI driver step also reads its CsiDrivers list, so it must exist before any
            // of them run.
            _info.KubernetesInformation = new SshKubernetesInformation();

            // Fetched once and reused as the clusterIp argument of every step below. The CSI
            // driver step, for example, stores it as the Cluster value of each driver record.
            var clusterIpForHost = await GetKubernetesClusterIpForHost(kubernetesProgressStep.NextStepProgress("GetKubernetesClusterIp_Step"), cancellationToken);
            await RunKubernetesNodeCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesNodes_Step"), cancellationToken);

            // The result is kept in a local so it can be passed to the persistent volume claims
            // step further down. The claims step therefore depends on this call running first.
            var podsAndContainers = await RunKubernetesPodsContainersAndVolumesCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesPodsContainersAndVolumes_Step"), cancellationToken);
            // The workload, snapshot, storage class and volume attachment steps that follow each
            // take only the cluster IP and a progress slot. None of them hands a value to a later
            // step.
            await RunKubernetesStatefulSetCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesStatefulSets_Step"), cancellationToken);
            await RunKubernetesReplicaSetCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesReplicaSets_Step"), cancellationToken);
            await RunKubernetesVolumeSnapshotsCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesVolumeSnapshots_Step"), cancellationToken);
            await RunKubernetesVolumeSnapshotsContentCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesVolumeSnapshotsContent_Step"), cancellationToken);
            await RunKubernetesStorageClassesCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesStorageClasses_Step"), cancellationToken);
            await RunKubernetesNodeVolumeAttachmentCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesNodeVolumeAttachment_Step"), cancellationToken);
            // This is the only step that receives earlier output. It gets the pods, containers and
            // volumes gathered above, along with the cluster IP.
            await RunKubernetesPersistentVolumeClaimsAsync(clusterIpForHost, podsAndContainers, kubernetesProgressStep.NextStepProgress("GetKubernetesPersistentVolumeClaims_Step"), cancellationToken);
            // From here to the iSCSI step, each call gathers persistent volumes for a single
            // volume source type, each under its own progress step name.
            await RunKubernetesCsiPersistentVolumeCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesCsiPersistentVolume_Step"), cancellationToken);
            await RunKubernetesVSpherePersistentVolumeCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesVSphereVolumePersistentVolume_Step"), cancellationToken);
            await RunKubernetesAwsEbsPersistentVolumeCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesAwsEbsPersistentVolume_Step"), cancellationToken);
            await RunKubernetesStorageOsVolumePersistentVolumeCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesStorageOSVolumePersistentVolume_Step"), cancellationToken);
            await RunKubernetesScaleIoVolumePersistentVolumeCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesScaleIOPersistentVolume_Step"), cancellationToken);
            await GetK8PersistentVolumes_RbdVolume(kubernetesProgressStep.NextStepProgress("GetKubernetesRbdPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await CollectQuobyteVolumePersistentVolumesAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesQuobytePersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await CollectPortworxVolumePersistentVolumesAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesPortworxPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await ReadPhotonPdPersistentVolumeDataAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesPhotonPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await ReadNfsPersistentVolumeDataAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesNfsPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await FetchAzureDiskPersistentVolumes(kubernetesProgressStep.NextStepProgress("GetKubernetesAzureDiskPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await FetchAzureFilePersistentVolume(kubernetesProgressStep.NextStepProgress("GetKubernetesAzureFilePersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await CollectLocalPersistentVolumesAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesLocalPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await AddHostLevelGceDiskPersistentVolumesAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesGceDiskPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await GetPersistentVolumeInfoCephfsAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesCephFsPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await GetPersistentVolumeInfoCinderAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesCinderPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await GatherFibreChannelPVData(kubernetesProgressStep.NextStepProgress("GetKubernetesFibreChannelPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await KubernetesFlexVolumeCollectAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesFlexVolumePersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await KubernetesFlockerCollectAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesFlockerPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await AddHostLevelGlusterFsPersistentVolumesAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesGlusterFsPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            await CollectIscsiDiskPersistentVolumesAsync(kubernetesProgressStep.NextStepProgress("GetKubernetesIscsiDiskPersistentVolume_Step"), cancellationToken, clusterIpForHost);
            // CSI drivers run last. Their dedup check reads
            // _info.KubernetesInformation.CsiDrivers, to which this step then appends.
            await RunKubernetesCsiDriversCommands(clusterIpForHost, kubernetesProgressStep.NextStepProgress("GetKubernetesCsiDrivers_Step"), cancellationToken);
            // Closes the step handler once every step has been awaited. It is reached only when
            // kubectl was found.
            kubernetesProgressStep.Complete();
        }

        /// <summary>
        /// Builds DomainModels.KubernetesCsiDriver records from the CSIDrivers listing. For drivers
        /// that advertise storage capacity, it enriches each record with capacity, maximum volume
        /// size and storage class name from the CSIStorageCapacities listing, matched through the
        /// storage classes collected earlier.
        /// </summary>
        private async Task RunKubernetesCsiDriversCommands(string clusterIp, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - START Collecting CSI Driver information for host {_config.Host}...");
            List<KubernetesCsiDriver> csiDrivers = new List<KubernetesCsiDriver>();
            // Both listings are requested before either is checked. The capacity command therefore
            // always runs, even when the driver output turns out to be empty.
            string csiDriversOutput = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand($"kubectl get CSIDrivers -o json --all-namespaces", SshCommandOptions.None), progress, cancellationToken);
            string statusOutput = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand($"kubectl get CSIStorageCapacities -o json --all-namespaces", SshCommandOptions.None), progress, cancellationToken);

            // A blank driver listing ends the step without assigning anything, so the stored
            // CsiDrivers list is not touched.
            if (string.IsNullOrWhiteSpace(csiDriversOutput)) return;
            // Failures while deserializing either JSON document, or while building records, are
            // caught below. Any records built so far are then dropped, because the assignment to
            // CsiDrivers is never reached.
            try
            {
                KubernetesCsiDriversRoot apiResponse = JsonConvert.DeserializeObject<KubernetesCsiDriversRoot>(csiDriversOutput);
                // When the response has no Items array, nothing is assigned and the stored
                // CsiDrivers list stays as it was.
                if (apiResponse?.Items != null)
                {
                    foreach (GartaTro.AssetType.Ssh.DataModel.Kubernetes.CsiDrivers.Item item in apiResponse.Items)
                    {
                        // Skips any item whose uid, compared case-insensitively, already appears
                        // in the list currently stored on _info.KubernetesInformation. That list
                        // is not the local csiDrivers being built here.
                        if (_info.KubernetesInformation.CsiDrivers.Any(csiDriver => csiDriver.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                        {
                            Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                            continue;
                        }

                        Trace.Log(LogLevel.Info,
                            $"SshAdapter.Kubernetes - Starting to build KubernetesCsiDriver for {item.Metadata?.Name} ...");
                        // A missing spec falls back to false for AttachRequired and
                        // StorageCapacity. VolumeLifecycleModes is flattened to one string:
                        // ["Persistent", "Ephemeral"] becomes "Persistent, Ephemeral", and a null
                        // list becomes an empty string.
                        var csiDriver = new DomainModels.KubernetesCsiDriver
                        {
                            CsiDriverName = item.Metadata?.Name,
                            Uid = item.Metadata?.Uid,
                            Cluster = clusterIp,
                            AttachRequired = item.Spec?.AttachRequired ?? false,
                            FSGroupPolicy = item.Spec?.FsGroupPolicy,
                            VolumeLifecycleModes = $"{string.Join(", ", item.Spec?.VolumeLifecycleModes ?? new List<string>())}",
                            StorageCapacity= item.Spec?.StorageCapacity ?? false,
                        };
                        // Capacity fields are filled only when the driver sets StorageCapacity to
                        // true and the capacity command returned text. Otherwise CapacityBytes,
                        // MaxVolumeSizeBytes and StorageClassName keep their defaults.
                        if (csiDriver.StorageCapacity && !string.IsNullOrWhiteSpace(statusOutput))
                        {
                            // One telemetry event is recorded for each driver that reaches
                            // capacity matching, not one per host.
                            Session.Telemetry.AddEvent("GenericCollectionStats", "K8CsiDrivers",
                                new Dictionary<string, string> { { "Type", "csiStorageCapacity" } });
                            // The capacity JSON is deserialized again for every qualifying driver.
                            // Invalid JSON throws here and ends the whole step through the catch
                            // below.
                            var status = JsonConvert.DeserializeObject<KubernetesCsiStorageCapacityRoot>(statusOutput);
                            if (status?.Items != null)
                            {
                                foreach (var eachItem in status.Items)
                                {
                                    // A capacity item belongs to the driver when the storage
                                    // class it names has the driver as its provisioner. Every
                                    // match overwrites the fields, so when several capacity items
                                    // match, the last one in the listing wins.
                                    if (_info.KubernetesInformation.StorageClasses.Any(storageClass => storageClass.StorageClassName == eachItem?.Spec?.StorageClassName && storageClass.Provisioner == item.Metadata?.Name))
                                    {
                                        // Both size fields are converted by the same helper with
                                        // the same unit arguments. A string such as a Kubernetes
                                        // quantity becomes a numeric byte value stored on the
                                        // record.
                                        csiDriver.CapacityBytes =
                                            KubernetesHelpers.GetSizeValueFromString(eachItem?.Spec?.Capacity, StorageSizeUnit.B, StorageSizeUnit.B);
                                        csiDriver.MaxVolumeSizeBytes =
                                            KubernetesHelpers.GetSizeValueFromString(eachItem?.Spec?.MaximumVolumeSize,
                                                StorageSizeUnit.B, StorageSizeUnit.B);
                                        csiDriver.StorageClassName = eachItem?.Spec?.StorageClassName;
                                    }
                                }
                            }
                        }
                        // A driver is added whether or not a capacity record matched it.
                        csiDrivers.Add(csiDriver);
                    }
                    // This runs only when Items was present. A host that returned no Items
                    // therefore logs the start of the step but never its end.
                    Trace.Log(LogLevel.Info, $"SshAdapter.Kubernetes - END Collecting CSI Driver information for host {_config.Host}...");
                    // Replaces the stored list with its earlier drivers followed by those built in
                    // this run.
                    csiDrivers.InsertRange(0, _info.KubernetesInformation.CsiDrivers);
                    _info.KubernetesInformation.CsiDrivers = csiDrivers;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so a CSI parse failure does not stop
                // the collection as a whole.
                Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the CSI Driver data for host {_config.Host}...Exception: {e}");
            }
        }

        /// <summary>
        /// Decides whether kubectl is usable by asking for the client version as JSON and piping it
        /// through jq to keep only the clientVersion object. A true result lets
        /// FillKubernetesInformation go on to all the other steps.
        /// </summary>
        private async Task<bool> IsKubectlInstalled(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var kubectlCommand = CommandFactory.CreateElevatedCommand($"kubectl version -o json | jq .clientVersion", SshCommandOptions.None);
            string output = await Connector.ExecuteCommand(kubectlCommand, progress, cancellationToken);

            // Blank output, from any failure that prints nothing to the captured stream, is
            // treated as kubectl not being installed.
            if (string.IsNullOrWhiteSpace(output)) return false;
            //Incase any warnings are emitted by kubectl
            if (output.ToLower().Contains("warning")) return true;
            // Newtonsoft throws on malformed JSON. Nothing here catches that, so such output
            // propagates out to FillKubernetesInformation instead of returning false.
            KubectlVersion version = JsonConvert.DeserializeObject<KubectlVersion>(output);
            // Only a non-blank Major version counts as installed. A JSON null or an object without
            // major yields false.
            if (version != null && !string.IsNullOrWhiteSpace(version.Major)) return true;
            return false;
        }
    }
}
