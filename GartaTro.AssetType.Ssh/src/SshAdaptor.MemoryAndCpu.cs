/*
 * Reads host facts over the SSH connector and turns the text output into data models. Memory and
 * CPU collection runs the CPU step first, then checks for the Xen "xl" tool and either hands the
 * remaining steps to the Xen path or reads /proc/meminfo; both paths share one three-step progress
 * handler. The directory listing shell-quotes its path before running ls. The Kubernetes routine
 * parses kubectl JSON, skips volumes whose Uid is already stored in _info, and appends the new set
 * to the list on _info.KubernetesInformation.
 */
using Newtonsoft.Json;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.Ssh.Client;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        public async Task<(SshMemoryInfo memoryInfo, SshCpuInfo cpu)> GetMemoryCpuInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // One handler spans the whole operation, and each NextStepProgress call claims its
            // next step, so the CPU step must run before the memory or Xen steps.
            var stepProgress = new StepProgressHandler(progress, 3, this.Trace);

            var cpu = await GetCpuInformation(stepProgress.NextStepProgress(Language.GetCpuInfo_Step), cancellationToken);

            // it seems on windows 11 22h2 (~Aug 2023) and ubuntu 22.04.3(Aug 2023)
            // lscpu command seems to always report Host virtual Xen CPU in VMs - negating the memory calculation.
            // so we special case the lscpu command for Xen vms

            bool isXenHypervisor = await IsCommandInstalled("xl", cancellationToken);

            // The model name and vendor from the generic CPU reading are carried into the Xen
            // path, which also receives the same step handler.
            var (modelName, vendor) = (cpu.ModelName, cpu.Vendor);

            // When xl is installed, the /proc/meminfo read below never runs, and the result comes
            // entirely from GetXenCpuInformation.
            if (isXenHypervisor)
            {
                return await GetXenCpuInformation(stepProgress, modelName, vendor, cancellationToken);
            }

            var memoryInfo = await GetMemoryInformation(stepProgress.NextStepProgress(Language.GetMemoryInfo_Step), cancellationToken);

            return (memoryInfo, cpu);
        }

        public async Task<SshMemoryInfo> GetMemoryInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var output = await Connector.ExecuteCommand(CommandFactory.CreateCommand("cat /proc/meminfo"), progress, cancellationToken);
            // Each line of /proc/meminfo is split at ':' into key and value, so "MemTotal:
            // 16384256 kB" gives key "MemTotal" and, after Trim, value "16384256 kB".
            var values = output?.Split('\n').Select((command) =>
            {
                return command.Split(':');
            }).ToDictionary(commandFragment => commandFragment[0], commandFragment => commandFragment[1].Trim());

            // A null command output becomes an empty dictionary, so the lookups below find nothing
            // and both totals fall back to zero.
            if (values == null)
            {
                values = new Dictionary<string, string>();
            }
            values.TryGetValue("MemTotal", out string totalMemory);
            values.TryGetValue("MemFree", out string freeMemory);

            // Values are in kibibytes, so "16384256 kB" loses its suffix and becomes 16384256 *
            // 1024 = 16777478144 bytes; a missing or blank entry yields 0.
            var totalMemoryBytes = string.IsNullOrWhiteSpace(totalMemory) ?  0 : Convert.ToUInt64(totalMemory.Replace(" kB", "")) * 1024;
            var freeMemoryBytes = string.IsNullOrWhiteSpace(freeMemory) ?  0 : Convert.ToUInt64(freeMemory.Replace(" kB", "")) * 1024;

            return new SshMemoryInfo { TotalMemory = totalMemoryBytes, FreeMemory = freeMemoryBytes };
        }

        public async Task<List<string>> ListFolder(string path, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Wraps the path in single quotes and turns each embedded quote into '\'' so the shell
            // takes it as one literal argument; for example, it's becomes 'it'\''s', and a null
            // path becomes ''.
            var quotedPath = "'" + path?.Replace("'", "'\\''") + "'";
            var directoryList = await Connector.ExecuteCommand(CommandFactory.CreateCommand($"ls {quotedPath}", SshCommandOptions.None), progress, cancellationToken);

            // Entries are split on newlines only, since ls prints one name per line when its
            // output is not a terminal; "." and ".." are dropped, and a null output returns null
            // rather than an empty list.
            var result = directoryList?.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(node => node != "." && node != "..").ToList();

            return result;
        }

        public async Task AddKubernetesEbsPersistentVolumesInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string clusterIp)
        {
            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting AWS EBS PV data for host {_config.Host}...");
            var awsEbsList = new List<KubernetesAwsEbsPersistentVolume>();

            // Runs kubectl with elevation and pipes it through jq -c, so the whole
            // PersistentVolume list arrives as one compact JSON document.
            var ebsOutput = await Connector.ExecuteCommand(
                CommandFactory.CreateElevatedCommand(@"kubectl get PersistentVolume --all-namespaces -o json | jq -c", SshCommandOptions.None), progress, cancellationToken);

            // Empty or whitespace output leaves the stored volume list untouched.
            if (!string.IsNullOrWhiteSpace(ebsOutput))
            {
                // Any parse or mapping failure is logged and swallowed before the assignment
                // below, so the stored list keeps its previous contents.
                try
                {
                    var ebsPersistentVolumeData = JsonConvert.DeserializeObject<GartaTro.AssetType.Ssh.DataModel.Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(ebsOutput);
                    if (ebsPersistentVolumeData != null)
                    {
                        // Only volumes whose spec has an awsElasticBlockStore section are mapped.
                        foreach (var item in ebsPersistentVolumeData.Items.Where(item => item.Spec?.AwsElasticBlockStore != null))
                        {
                            // A volume whose Uid matches, ignoring case, one already held in _info
                            // is skipped, so it never enters awsEbsList a second time.
                            if (_info.KubernetesInformation.AwsEbsPersistentVolumes.Any(volume => volume.Uid.Equals(item.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
                            {
                                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {item.Metadata?.Uid} was already scanned ... skipping ");
                                continue;
                            }
                            Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesAwsEbsPersistentVolume for {item.Metadata?.Name} ...");
                            // Capacity is converted by KubernetesHelpers from its storage string,
                            // read as gibibytes, into bytes, and only the first listed access mode
                            // is kept.
                            var attachedEbsPersistentVolume = new KubernetesAwsEbsPersistentVolume
                            {
                                PersistentVolumeName = item.Metadata?.Name,
                                CreationTime = item.Metadata?.CreationTimestamp,
                                Uid = item.Metadata?.Uid,
                                Cluster = clusterIp,
                                AccessMode = item.Spec?.AccessModes?.FirstOrDefault(),
                                VolumeMode = item.Spec?.VolumeMode,
                                Phase = item.Status?.Phase,
                                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(item.Spec?.Capacity?.Storage, StorageSizeUnit.GiB, StorageSizeUnit.B),
                                StorageClassName = item.Spec?.StorageClassName,
                                ReclaimPolicy = item.Spec?.PersistentVolumeReclaimPolicy,
                                Pvc = item.Spec?.ClaimRef?.Name,
                                PvcNameSpace = item.Spec?.ClaimRef?.Namespace,
                                PvcUid = item.Spec?.ClaimRef?.Uid,
                            };
                            if (item.Spec?.AwsElasticBlockStore != null)
                            {
                                // Each mapped volume records one telemetry event with the type
                                // aws.
                                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType", new Dictionary<string, string> { { "Type", "aws" } });
                                attachedEbsPersistentVolume.VolumeSource = "awsElasticBlockStore";
                                attachedEbsPersistentVolume.FsType = item.Spec?.AwsElasticBlockStore?.FsType;
                                attachedEbsPersistentVolume.Partition = item.Spec?.AwsElasticBlockStore?.Partition ?? 0;
                                attachedEbsPersistentVolume.ReadOnly = item.Spec?.AwsElasticBlockStore?.ReadOnly;
                                attachedEbsPersistentVolume.VolumeId = item.Spec?.AwsElasticBlockStore?.VolumeId;
                            }

                            awsEbsList.Add(attachedEbsPersistentVolume);
                        }
                        Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - END Collecting AWS EBS PV information for host {_config.Host}...");

                        // The list built in this call is appended to the stored one.
                        _info.KubernetesInformation.AwsEbsPersistentVolumes = _info.KubernetesInformation.AwsEbsPersistentVolumes.Concat(awsEbsList).ToList();
                    }
                }
                catch (Exception e)
                {
                    Trace.Log(LogLevel.Error,
                        $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: vSphere Volume for host {_config.Host}...Exception: {e}");
                }
            }


        }
    }
}
