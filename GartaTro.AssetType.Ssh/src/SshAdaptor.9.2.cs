/*
 * Collects Kubernetes PersistentVolumes of three source types (Cinder, CephFS and GCE persistent
 * disk) into the matching lists on _info.KubernetesInformation. Each method runs kubectl through
 * Connector, deserializes the JSON into KubernetesPersistentVolumesRoot, keeps only items whose
 * spec carries its own source, and builds one typed record per volume with shared fields plus
 * source-specific ones. A volume whose Uid is already in the stored list is skipped. Stored
 * records stay first and new ones are appended after them. The methods share no state other than
 * those lists, _config.Host for logging and Session.Telemetry, so they can run in any order and
 * repeated calls only add Uids not yet stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Common.Enum;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.DataModel.GPU.Common;
using GartaTro.AssetType.Ssh.DataModel.GPU.Common.Enum;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using GartaTro.AssetType.Ssh.DataModel.Kubernetes.DomainModels;
using GartaTro.AssetType.Ssh.Extensions;
using GartaTro.AssetType.Ssh.Helpers;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.AssetType.Ssh.Parsers;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Enum;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Lib;
using GartaTro.Collector.Common.Models;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AssetIOLatencyMetrics = GartaTro.AssetType.Ssh.DataModel.AssetIOLatencyMetrics;
using Boot = GartaTro.AssetType.Ssh.DataModel.Boot;
using CephConfig = GartaTro.AssetType.Ssh.DataModel.CephConfig;
using CephConfigOption = GartaTro.AssetType.Ssh.DataModel.CephConfigOption;
using Connection = GartaTro.AssetType.Ssh.DataModel.Connection;
using ConnectionProtocol = GartaTro.AssetType.Ssh.Common.Enum.ConnectionProtocol;
using Controller = GartaTro.AssetType.Ssh.DataModel.Controller;
using Disk = GartaTro.AssetType.Ssh.DataModel.Disk;
using DiskMetric = GartaTro.AssetType.Ssh.DataModel.DiskMetric;
using Fio = GartaTro.AssetType.Ssh.DataModel.Fio;
using FioResults = GartaTro.AssetType.Ssh.DataModel.FioResults;
using Host = GartaTro.AssetType.Ssh.DataModel.Host;
using HostComputerInformation = GartaTro.AssetType.Ssh.DataModel.HostComputerInformation;
using HostConfig = GartaTro.AssetType.Ssh.DataModel.HostConfig;
using HostInterconnect = GartaTro.AssetType.Ssh.DataModel.HostInterconnect;
using HyperconvergedConfig = GartaTro.AssetType.Ssh.DataModel.HyperconvergedConfig;
using HyperconvergedDiskStats = GartaTro.AssetType.Ssh.DataModel.HyperconvergedDiskStats;
using HyperconvergedHardware = GartaTro.AssetType.Ssh.DataModel.HyperconvergedHardware;
using HyperconvergedInterconnectStats = GartaTro.AssetType.Ssh.DataModel.HyperconvergedInterconnectStats;
using HyperconvergedStats = GartaTro.AssetType.Ssh.DataModel.HyperconvergedStats;
using Kernel = GartaTro.AssetType.Ssh.DataModel.Kernel;
using KubernetesInformation = GartaTro.AssetType.Ssh.DataModel.Kubernetes.KubernetesInformation;
using Lun = GartaTro.AssetType.Ssh.DataModel.Lun;
using NetAdapter = GartaTro.AssetType.Ssh.DataModel.NetAdapter;
using NetAdapterMetric = GartaTro.AssetType.Ssh.DataModel.NetAdapterMetric;
using NetConnection = GartaTro.AssetType.Ssh.DataModel.NetConnection;
using NetThreadCounter = GartaTro.AssetType.Ssh.DataModel.NetThreadCounter;
using NetVmq = GartaTro.AssetType.Ssh.DataModel.NetVmq;
using Operation = GartaTro.Collector.Common.Enum.Operation;
using ProcessInformation = GartaTro.AssetType.Ssh.DataModel.ProcessInformation;
using QosComponentStats = GartaTro.AssetType.Ssh.DataModel.QosComponentStats;
using QosSummaryStats = GartaTro.AssetType.Ssh.DataModel.QosSummaryStats;
using ServiceNode = GartaTro.AssetType.Ssh.DataModel.ServiceNode;
using ServicePort = GartaTro.AssetType.Ssh.DataModel.ServicePort;
using SmbOpen = GartaTro.AssetType.Ssh.DataModel.SmbOpen;
using SmbServerOptions = GartaTro.AssetType.Ssh.DataModel.SmbServerOptions;
using SmbSession = GartaTro.AssetType.Ssh.DataModel.SmbSession;
using SmbShare = GartaTro.AssetType.Ssh.DataModel.SmbShare;
using SshInformation = GartaTro.AssetType.Ssh.DataModel.SshInformation;
using Storage = GartaTro.AssetType.Ssh.DataModel.Storage;
using StoragePool = GartaTro.AssetType.Ssh.DataModel.StoragePool;
using StorageVolume = GartaTro.AssetType.Ssh.DataModel.StorageVolume;
using SystemInformation = GartaTro.AssetType.Ssh.DataModel.SystemInformation;
using Task = System.Threading.Tasks.Task;
using Unity_AutonomousDriveProtection = GartaTro.AssetType.Ssh.DataModel.Unity_AutonomousDriveProtection;
using Unity_AutonomousDriveProtectionDetails = GartaTro.AssetType.Ssh.DataModel.Unity_AutonomousDriveProtectionDetails;
using Unity_AutonomousDriveProtectionRollup = GartaTro.AssetType.Ssh.DataModel.Unity_AutonomousDriveProtectionRollup;
using Unity_EmbeddedMultipath = GartaTro.AssetType.Ssh.DataModel.Unity_EmbeddedMultipath;
using Unity_StoragePoolTierDetails = GartaTro.AssetType.Ssh.DataModel.Unity_StoragePoolTierDetails;
using Unity_TieringPerformanceAlerts = GartaTro.AssetType.Ssh.DataModel.Unity_TieringPerformanceAlerts;
using Unity_TieringSizeAlerts = GartaTro.AssetType.Ssh.DataModel.Unity_TieringSizeAlerts;
using VirtualDisk = GartaTro.AssetType.Ssh.DataModel.VirtualDisk;
using VirtualDiskMetric = GartaTro.AssetType.Ssh.DataModel.VirtualDiskMetric;
using InternalParser = GartaTro.AssetType.Ssh.Parsers.InternalParser;
using Kubernetes = GartaTro.AssetType.Ssh.DataModel.Kubernetes;
using NetVmqs = GartaTro.AssetType.Ssh.DataModel.NetVmqs;
using NvmeofSubsystem = GartaTro.AssetType.Ssh.DataModel.NvmeofSubsystem;
using SmbServers = GartaTro.AssetType.Ssh.DataModel.SmbServers;
using SmbShares = GartaTro.AssetType.Ssh.DataModel.SmbShares;
using StoragePools = GartaTro.AssetType.Ssh.DataModel.StoragePools;
using Storages = GartaTro.AssetType.Ssh.DataModel.Storages;
using VirtualDisks = GartaTro.AssetType.Ssh.DataModel.VirtualDisks;

namespace GartaTro.AssetType.Ssh
{
  public partial class SshAdaptor : AssetAdaptorBase
  {
    /// <summary>
    /// The attribute lets the catch block below also receive corrupted-process-state exceptions
    /// under .NET Framework, so such a failure inside this method is logged there rather than
    /// passing the handler by.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    private async Task GatherKubernetesCinderPersistentVolume(IProgress<IProgressDetails> progress,
      CancellationToken cancellationToken, string clusterIp)
    {
      Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Cinder PV data for host {_config.Host}...");

      // New records gather in this local list and reach _info only after the loop completes, so an
      // exception mid-loop drops every record built in this call while previously stored records
      // stay as they were.
      var cinderPersistentVolumes = new List<KubernetesCinderPersistentVolume>();

      // The CephFS and GCE methods issue this same command, so each method fetches and parses the
      // full volume list on its own; jq -c re-emits the kubectl JSON in compact form before
      // deserialization.
      var output = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
        progress, cancellationToken, SshExecOptions.Optional, 30);

      // Empty or whitespace-only output skips parsing entirely, leaving the stored Cinder list
      // unchanged.
      if (!string.IsNullOrWhiteSpace(output))
      {
        try
        {
          // Malformed JSON throws here and lands in the catch; a JSON literal null yields a null
          // root, which the next check turns into a silent no-op.
          var input = JsonConvert.DeserializeObject<Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(output);

          if (input != null)
          {
            // Only volumes with a cinder source pass this filter; volumes of other types in the
            // same list are handled by their own methods. A null Items list makes Where throw,
            // which the catch logs.
            foreach (var source in input.Items.Where(x => x.Spec?.Cinder != null))
            {
              // The duplicate check compares only against records stored before this call, not
              // against records built earlier in this loop, and ignores case: a stored Uid "AB12"
              // causes an incoming "ab12" to be skipped.
              if (_info.KubernetesInformation.CinderPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
              {
                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                continue;
              }

              Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesCinderPersistentVolume for {source.Metadata?.Name} ...");

              // These shared fields are filled the same way in all three methods. Cluster comes
              // from the clusterIp argument rather than the JSON, AccessMode keeps only the first
              // listed mode (default when the list is missing or empty), and the capacity string
              // is handed to GetSizeValueFromString with GB and B units, as null when Spec or
              // Capacity is absent.
              var item = new KubernetesCinderPersistentVolume
              {
                PersistentVolumeName = source.Metadata?.Name,
                CreationTime = source.Metadata.CreationTimestamp,
                Uid = source.Metadata?.Uid,
                Cluster = clusterIp,
                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                VolumeMode = source.Spec?.VolumeMode,
                Phase = source.Status?.Phase,
                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage,
                  StorageSizeUnit.GB, StorageSizeUnit.B),
                StorageClassName = source.Spec?.StorageClassName,
                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                Pvc = source.Spec?.ClaimRef?.Name,
                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                PvcUid = source.Spec?.ClaimRef?.Uid
              };

              // Telemetry fires once per record actually built, so skipped duplicates add no
              // event; the Type value "cinder" differs in case from the VolumeSource text "Cinder"
              // stored on the record.
              if (source.Spec?.Cinder != null)
              {
                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                  new Dictionary<string, string> { { "Type", "cinder" } });
                item.VolumeSource = "Cinder";
                item.FsType = source.Spec?.Cinder.FsType;
                item.VolumeId = source.Spec?.Cinder.VolumeId;
                item.ReadOnly = source.Spec?.Cinder.ReadOnly;
              }

              // A record is added even when some of its null-conditional fields came out null.
              cinderPersistentVolumes.Add(item);

            }
            Trace.Log(LogLevel.Debug,
              $"SshAdapter.Kubernetes - END Collecting Cinder PV information for host {_config.Host}...");

            // Existing entries go in front of the new ones before the list replaces the stored
            // one; for example, stored [A, B] and output holding B and C give a new local list [C]
            // and a final list [A, B, C].
            cinderPersistentVolumes.InsertRange(0, _info.KubernetesInformation.CinderPersistentVolumes);
            _info.KubernetesInformation.CinderPersistentVolumes = cinderPersistentVolumes;
          }
        }
        catch (Exception e)
        {
          // The exception is logged with the host and then swallowed, so the caller sees a normal
          // completion and the stored list keeps its previous contents.
          Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: Cinder for host {_config.Host}...Exception: {e}");
        }
      }
    }

    /// <summary>
    /// Follows the Cinder flow step for step, but filters on the cephfs source and copies Path and
    /// ReadOnly instead of FsType and VolumeId.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    private async Task GatherKubernetesCephfsPersistentVolume(IProgress<IProgressDetails> progress,
      CancellationToken cancellationToken, string clusterIp)
    {
      Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting Cephfs PV data for host {_config.Host}...");

      // As with Cinder, nothing is written to _info until the loop finishes, so a mid-loop
      // exception leaves the stored CephFS list intact.
      var cephfsPersistentVolumes = new List<KubernetesCephfsPersistentVolume>();

      // A separate kubectl run from the Cinder method, so the two may see different cluster states
      // if volumes change between calls.
      var output = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
        progress, cancellationToken, SshExecOptions.Optional, 30);

      // No output means no change to the stored CephFS list.
      if (!string.IsNullOrWhiteSpace(output))
      {
        try
        {
          var input = JsonConvert.DeserializeObject<Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(output);

          if (input != null)
          {
            // Items without a cephfs source are ignored here even though the same JSON also holds
            // Cinder and GCE volumes.
            foreach (var source in input.Items.Where(x => x.Spec?.CephFs != null))
            {
              // Checked against CephfsPersistentVolumes only; a Uid stored under another volume
              // type does not cause a skip here.
              if (_info.KubernetesInformation.CephfsPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
              {
                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                continue;
              }

              Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesCephfsPersistentVolume for {source.Metadata?.Name} ...");

              // Same shared-field mapping as the other two methods, including the first-only
              // AccessMode and the GB/B capacity call.
              var item = new KubernetesCephfsPersistentVolume
              {
                PersistentVolumeName = source.Metadata?.Name,
                CreationTime = source.Metadata.CreationTimestamp,
                Uid = source.Metadata?.Uid,
                Cluster = clusterIp,
                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                VolumeMode = source.Spec?.VolumeMode,
                Phase = source.Status?.Phase,
                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage,
                  StorageSizeUnit.GB, StorageSizeUnit.B),
                StorageClassName = source.Spec?.StorageClassName,
                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                Pvc = source.Spec?.ClaimRef?.Name,
                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                PvcUid = source.Spec?.ClaimRef?.Uid
              };

              // Telemetry records Type "cephFs", while the record's VolumeSource is "CephFs";
              // CephFS records carry no FsType.
              if (source.Spec?.CephFs != null)
              {
                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                  new Dictionary<string, string> { { "Type", "cephFs" } });
                item.VolumeSource = "CephFs";
                item.Path = source.Spec?.CephFs.Path;
                item.ReadOnly = source.Spec?.CephFs.ReadOnly;
              }

              cephfsPersistentVolumes.Add(item);

            }
            Trace.Log(LogLevel.Debug,
              $"SshAdapter.Kubernetes - END Collecting CephFs PV information for host {_config.Host}...");

            // Same merge as the other methods: prior CephFS entries first, then this call's new
            // ones.
            cephfsPersistentVolumes.InsertRange(0, _info.KubernetesInformation.CephfsPersistentVolumes);
            _info.KubernetesInformation.CephfsPersistentVolumes = cephfsPersistentVolumes;
          }
        }
        catch (Exception e)
        {
          // Logged and swallowed; the stored CephFS list is left exactly as before the call.
          Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: CephFs for host {_config.Host}...Exception: {e}");
        }
      }
    }

    /// <summary>
    /// Same flow again for GCE persistent disks, copying FsType, Partition, PdName and ReadOnly
    /// from the gcePersistentDisk source.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    private async Task GatherKubernetesGCEPersistentDisk(IProgress<IProgressDetails> progress,
      CancellationToken cancellationToken, string clusterIp)
    {
      Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - START Collecting GCE PV data for host {_config.Host}...");

      var gceDiskPersistentVolumes = new List<KubernetesGceDiskPersistentVolume>();

      // A third independent run of the same kubectl command and parse.
      var output = await Connector.ExecuteCommand("kubectl get PersistentVolume --all-namespaces -o json | jq -c",
        progress, cancellationToken, SshExecOptions.Optional, 30);

      // Empty output leaves GceDiskPersistentVolumes untouched.
      if (!string.IsNullOrWhiteSpace(output))
      {
        try
        {
          var input = JsonConvert.DeserializeObject<Kubernetes.PersistentVolumes.KubernetesPersistentVolumesRoot>(output);

          if (input != null)
          {
            // Only items whose spec holds a gcePersistentDisk source are turned into records.
            foreach (var source in input.Items.Where(x => x.Spec?.GcePersistentDisk != null))
            {
              // Deduplication is against the stored GCE list only, case-insensitive on Uid, as in
              // the other two methods.
              if (_info.KubernetesInformation.GceDiskPersistentVolumes.Any(x => x.Uid.Equals(source.Metadata?.Uid, StringComparison.OrdinalIgnoreCase)))
              {
                Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - detected this item {source.Metadata?.Uid} was already scanned ... skipping ");
                continue;
              }

              Trace.Log(LogLevel.Debug, $"SshAdapter.Kubernetes - Starting to build KubernetesGCEPersistentVolume for {source.Metadata?.Name} ...");

              // Shared fields mapped as in the Cinder and CephFS methods, with Cluster again taken
              // from the caller's clusterIp.
              var item = new KubernetesGceDiskPersistentVolume
              {
                PersistentVolumeName = source.Metadata?.Name,
                CreationTime = source.Metadata.CreationTimestamp,
                Uid = source.Metadata?.Uid,
                Cluster = clusterIp,
                AccessMode = source.Spec?.AccessModes?.FirstOrDefault(),
                VolumeMode = source.Spec?.VolumeMode,
                Phase = source.Status?.Phase,
                CapacityBytes = KubernetesHelpers.GetSizeValueFromString(source?.Spec?.Capacity?.Storage,
                  StorageSizeUnit.GB, StorageSizeUnit.B),
                StorageClassName = source.Spec?.StorageClassName,
                ReclaimPolicy = source.Spec?.PersistentVolumeReclaimPolicy,
                Pvc = source.Spec?.ClaimRef?.Name,
                PvcNameSpace = source.Spec?.ClaimRef?.Namespace,
                PvcUid = source.Spec?.ClaimRef?.Uid
              };

              // Telemetry Type is "gcePersistentDisk" and VolumeSource is "GcePersistentDisk";
              // Partition and PdName appear only on this record type.
              if (source.Spec?.GcePersistentDisk != null)
              {
                Session.Telemetry.AddEvent("GenericCollectionStats", "K8PersistentVolumeType",
                  new Dictionary<string, string> { { "Type", "gcePersistentDisk" } });
                item.VolumeSource = "GcePersistentDisk";
                item.FsType = source.Spec?.GcePersistentDisk.FsType;
                item.Partition = source.Spec?.GcePersistentDisk.Partition;
                item.PdName = source.Spec?.GcePersistentDisk.PdName;
                item.ReadOnly = source.Spec?.GcePersistentDisk.ReadOnly;
              }

              gceDiskPersistentVolumes.Add(item);
            }
            Trace.Log(LogLevel.Debug,
              $"SshAdapter.Kubernetes - END Collecting GceDisk PV information for host {_config.Host}...");

            // Prior GCE entries are placed first, so repeated calls keep their original order and
            // append newly seen Uids at the end.
            gceDiskPersistentVolumes.InsertRange(0, _info.KubernetesInformation.GceDiskPersistentVolumes);
            _info.KubernetesInformation.GceDiskPersistentVolumes = gceDiskPersistentVolumes;
          }
        }
        catch (Exception e)
        {
          // As in the sibling methods, the error is logged with the host and not rethrown, so no
          // GCE records from this call are kept.
          Trace.Log(LogLevel.Error, $"SshAdapter.Kubernetes - Caught exception while parsing the Persistent Volume data for type PV: GCE for host {_config.Host}...Exception: {e}");
        }
      }
    }
  }
}
