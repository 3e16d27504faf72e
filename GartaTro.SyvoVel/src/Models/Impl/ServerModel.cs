/*
 * Adds a WMI server in several steps. It loads the servers already stored by the persistence
 * model, then queries the target over WMI. A target whose id, computer name plus serial number,
 * matches a stored one is rejected before anything is saved. Otherwise the new WMI data is saved
 * and a domain server is built from it, with its disks and cluster. Disks come from the disk
 * model, and cluster shared volumes are tied to those disks by serial number, which adds the
 * volume name to the disk name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Exceptions;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.Infrastructure;
using GartaTro.SyvoVel.Infrastructure.ExtensionMethods;
using GartaTro.SyvoVel.Resources;
using Disk = GartaTro.SyvoVel.DomainObjects.Disk;
using Server = GartaTro.SyvoVel.BusinessObjects.Server;

namespace GartaTro.SyvoVel.Models.Impl
{
  public class ServerModel : IServerModel
  {
    private readonly IDiskModel _diskModel;
    private readonly IWmiAdaptorFacade _wmiFacade;
    private readonly IPersistenceModel _persistenceModel;
    private readonly ITrace _logger;
    private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
    private readonly IWmiConnectorFactory _wmiConnectorFactory;
    private readonly IFileSystemFacade _fileSystemFacade;

    public ServerModel(IDiskModel diskModel, IWmiAdaptorFacade wmiFacade, IPersistenceModel persistenceModel, ITrace logger, IStepProgressHandlerFactory stepProgressHandlerFactory, IWmiConnectorFactory wmiConnectorFactory, IFileSystemFacade fileSystemFacade)
    {
      _diskModel = diskModel;
      _wmiFacade = wmiFacade;
      _persistenceModel = persistenceModel;
      _logger = logger;
      _stepProgressHandlerFactory = stepProgressHandlerFactory;
      _wmiConnectorFactory = wmiConnectorFactory;
      _fileSystemFacade = fileSystemFacade;
    }

    public async Task<SyvoVel.DomainObjects.Server> AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localhostServerAddress = null)
    {
      // A local server is added with null credentials, at the default localhost address when none
      // is given.
      return await AddWmiServer(localhostServerAddress ?? Constants.DefaultLocalhostServerAddress, null, null, cancellationToken, progressReport);
    }

    public async Task<SyvoVel.DomainObjects.Server> AddWmiServer(string serverAddress, string username, System.Security.SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
    {
      // There are two steps, one for each NextStepProgress call below: creating the adapter and
      // querying WMI.
      var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 2, _logger);
      var allServerData = new List<WmiInformation>();
      // With no discovery file the list stays empty, so the duplicate check passes and
      // AddServerData checks the file itself.
      if (await _fileSystemFacade.FileExists(_persistenceModel.GetDiscoveryTemporaryFilePath(), cancellationToken)) allServerData = await _persistenceModel.GetAllServersData(cancellationToken);

      var wmiAdaptor = await _wmiFacade.CreateWmiAdaptor(serverAddress, username, password, cancellationToken, progressHandler.NextStepProgress(Language.Initializing_WMI_adapter));
      var wmiInformation = await _wmiFacade.GetWmiInformation(wmiAdaptor, cancellationToken, progressHandler.NextStepProgress(Language.Querying_WMI));
      // Checking before AddServerData means a rejected duplicate is never written.
      if (TargetAlreadyExists(wmiInformation, allServerData)) { throw new DuplicateServerException(serverAddress); }
      // Passing the loaded list makes AddServerData rewrite the file from it rather than read the
      // file again.
      await _persistenceModel.AddServerData(wmiInformation, cancellationToken, allServerData);

      var wmiConnector = _wmiConnectorFactory.CreateConnector(serverAddress, username, password);
      var server = await GetServer<SyvoVel.DomainObjects.Server>(wmiInformation, wmiConnector, password, serverAddress, cancellationToken, progressReport);

      progressHandler.Complete(Language.Finished);
      return server;
    }

    public SyvoVel.BusinessObjects.Server GetServer(WmiInformation wmiInformation)
    {
      // A null VmInfo or VirtualMachines counts as zero VMs, which leaves IsHypervisor and
      // HostsVirtualMachines false.
      var virtualMachineCount = wmiInformation.VmInfo?.VirtualMachines?.Length ?? 0;
      return new SyvoVel.BusinessObjects.Server {
        ServerName = wmiInformation.ComputerSystem.Name,
        Domain = wmiInformation.ComputerSystem.Domain,
        OperatingSystem = wmiInformation.OperatingSystem.Caption,
        OperatingSystemVersion = wmiInformation.OperatingSystem.Version,
        CommunicationProtocol = CommunicationProtocol.Wmi,
        ServiceTag = wmiInformation.SerialNumber,
        MemoryBytes = wmiInformation.ComputerSystem.TotalPhysicalMemory,
        Manufacturer = wmiInformation.ComputerSystem.Manufacturer,
        Model = wmiInformation.ComputerSystem.Model,
        IsHypervisor = virtualMachineCount > 0,
        Cluster = wmiInformation.ClusterInformation?.ClusterName ?? string.Empty,
        HostsVirtualMachines = virtualMachineCount > 0,
        GuestVirtualMachineCount = virtualMachineCount,
        QueueDepthSupported = false,
        ReadWriteLatencyMeasurementsSupported = false,
        SaturatedCoreSupported = false,
        HostedBy = null,
        IsVirtual = false
      };
    }

    /// <summary>
    /// For example, name "HOST1" and serial "X9" give "HOST1_X9". TargetAlreadyExists compares
    /// these ids ignoring case.
    /// </summary>
    public string GetServerId(WmiInformation wmiInformation) { return wmiInformation.ComputerSystem.Name + "_" + wmiInformation.SerialNumber; }

    public async Task ClearTemporaryData(CancellationToken cancellationToken) { await _persistenceModel.ClearAllData(cancellationToken); }

    /// <summary>
    /// This uses its own one-step progress handler, separate from the caller's two steps. It is
    /// completed before the server is returned.
    /// </summary>
    private async Task<T> GetServer<T>(WmiInformation wmiInformation, IWmiConnector wmiConnector, System.Security.SecureString password, string host, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport) where T : SyvoVel.DomainObjects.Server, new()
    {
      var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 1, _logger);
      progressHandler.NextStepProgress($"Validating {wmiInformation.Host} inventory");

      var server = GetServer(wmiInformation);
      var physicalDisks = await _diskModel.GetAllValidDisks(wmiInformation, wmiConnector, cancellationToken);
      // Each logical disk of each physical disk becomes a Disk with a name and a size but no
      // serial number, so the cluster match below can never pick these entries.
      var disks = physicalDisks.SelectMany(physicalDisk => physicalDisk.LogicalDisks, (physicalDisk, logicalDisk) => logicalDisk)
                               .Select(logicalDisk => new GartaTro.SyvoVel.DomainObjects.Disk { Name = logicalDisk.Name, CapacityBytes = logicalDisk.Size }).ToList();
      // A physical disk with no logical disks is listed under its index, for example index 2 as
      // "2", and it keeps its serial number.
      var directAttachedDisks = physicalDisks.Where(physicalDisk => !physicalDisk.LogicalDisks.Any())
                                             .Select(physicalDisk => new GartaTro.SyvoVel.DomainObjects.Disk { SerialNumber = physicalDisk.SerialNumber, Name = physicalDisk.Index.ToString(), CapacityBytes = physicalDisk.Size }).ToList();
      disks.AddRange(directAttachedDisks);
      // The combined list is sorted by name here, before any cluster renaming.
      disks = disks.OrderBy(disk => disk.Name).ToList();

      var clusterSharedDisks = new List<GartaTro.SyvoVel.DomainObjects.Disk>();
      if (wmiInformation.ClusterInformation?.ClusterDisk != null && wmiInformation.ClusterInformation.ClusterDisk.Any())
      {
        foreach (var wmiClusterDisk in wmiInformation.ClusterInformation.ClusterDisk)
        {
          var clusterDiskId = wmiClusterDisk.Id;
          var clusterDiskCapacity = wmiClusterDisk.Size;
          // A cluster disk is skipped when no partition mapping's GroupComponent contains its id.
          var clusterDiskMapItem = wmiInformation.ClusterInformation.ClusterDiskToDiskPartition.FirstOrDefault(diskMapItem => diskMapItem.GroupComponent.Contains(clusterDiskId));
          if (clusterDiskMapItem == null)
            continue;
          // The GUID taken from the partition's PartComponent picks the shared volume whose
          // VolumeName contains it.
          var volumeNameId = clusterDiskMapItem.PartComponent.ExtractGuidFromString();
          var clusterSharedVolume = wmiInformation.ClusterInformation.ClusterSharedVolume.FirstOrDefault(volume => volume.VolumeName.Contains(volumeNameId));
          // Storage is matched to the cluster disk id ignoring case. A null WindowsStorage gives
          // null, and the disk is skipped.
          var windowsStorage = wmiInformation.WindowsStorage?.FirstOrDefault(storage => storage.Guid.Equals(clusterDiskId, StringComparison.OrdinalIgnoreCase));
          // A shared disk is recorded only when both the volume and the storage entry are found.
          // It takes its name from the volume and its serial number from the storage.
          if (clusterSharedVolume != null && windowsStorage != null)
          {
            clusterSharedDisks.Add(new GartaTro.SyvoVel.DomainObjects.Disk { Name = clusterSharedVolume.Name, CapacityBytes = clusterDiskCapacity, SerialNumber = windowsStorage.SerialNumber });
          }
        }
      }

      // A cluster object exists only when GetServer set a non-blank ClusterName. Otherwise Cluster
      // is null and no shared disk renaming happens.
      Cluster cluster = !string.IsNullOrWhiteSpace(server.Cluster) ? new Cluster { Name = server.Cluster, NodeHostnames = wmiInformation.ClusterInformation.ClusterNodes.ToList(), SharedDisks = clusterSharedDisks } : null;
      if (cluster?.SharedDisks != null && cluster.SharedDisks.Any())
      {
        foreach (Disk clusterDisk in cluster.SharedDisks)
        {
          // Only disks with a non-blank serial number can match, and the first match is taken,
          // ignoring case.
          var disk = disks.FirstOrDefault(candidateDisk => !string.IsNullOrWhiteSpace(candidateDisk.SerialNumber) && candidateDisk.SerialNumber.Equals(clusterDisk.SerialNumber, StringComparison.OrdinalIgnoreCase));
          if (disk != null)
          {
            // The matched disk is removed, renamed and added back as a new Disk built from it. For
            // example, "2" with volume "CSV1" becomes "2 - (CSV1)" at the end of the list, so
            // renamed disks come after the sorted ones.
            disks.Remove(disk);
            disk.Name += " - (" + clusterDisk.Name + ")";
            disks.Add(new Disk(disk));
          }
        }
      }


      progressHandler.Complete(Language.Finished);

      // The username comes from the WMI data, while the password and address are the ones passed
      // in by the caller.
      return new T {Id = GetServerId(wmiInformation), Name = server.ServerName, Username = wmiInformation.User, Password = password, ServerAddress = host, OperatingSystem = server.OperatingSystem, Domain = server.Domain, CommunicationProtocol = server.CommunicationProtocol, Cluster = cluster,
                    GuestVirtualMachinesCount = server.GuestVirtualMachineCount, IsVirtual = server.IsVirtual, IsHypervisor = server.IsHypervisor, Disks = disks};
    }

    private bool TargetAlreadyExists(WmiInformation wmiInformation, IEnumerable<WmiInformation> allServersWmiInformation)
    {
      string serverId = GetServerId(wmiInformation);
      return allServersWmiInformation.Any(otherServer => serverId.Equals(GetServerId(otherServer), StringComparison.OrdinalIgnoreCase));
    }
  }
}
