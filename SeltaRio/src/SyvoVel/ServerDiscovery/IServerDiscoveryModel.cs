/*
 * Holds discovered servers sorted into physical servers, Hyper-V hosts, other hypervisors,
 * targeted virtual machines, vCenters and Active Directory scan results, and fills them through
 * asynchronous add and scan calls. The WMI, SSH and vCenter add calls and the AD scan take an
 * address or domain with credentials as SecureString, plus a cancellation token and an
 * IProgress<IProgressDetails> for status. AddLocalServer takes only the token, the progress
 * reporter and an optional address. The SSH call also carries an elevation method with sudo or su
 * credentials. The vCenter call adds selected datacenters and clusters, an instance UUID and a
 * guest VM performance flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using VCenter = GartaTro.SyvoVel.DomainObjects.VCenter;

namespace SeltaRio.SyvoVel.ServerDiscovery
{
    /// <summary>
    /// Unlike ICollectorRunModel, these lists have setters, so a caller can replace a whole
    /// collection, and any code still holding the old instance keeps working with the old one.
    /// </summary>
    public interface IServerDiscoveryModel
    {
        /// <summary>
        /// The physical server list, counterpart of ICollectorRunModel.PhysicalServers, which is
        /// get-only there.
        /// </summary>
        ObservableCollection<Server> PhysicalServers { get; set; }

        /// <summary>
        /// Gets or sets the list of Hyper-V hypervisor servers.
        /// </summary>
        ObservableCollection<Server> HyperVs { get; set; }

        /// <summary>
        /// Gets or sets the list of servers which are hosted on VMs (ESX or Hyper-V).
        /// </summary>
        ObservableCollection<Server> TargetedVirtualMachines { get; set; }

        /// <summary>
        /// Gets or sets the list of hypervisor servers that should be scanned for VMs,
        /// but which won't be targeted for performance data collection.
        /// </summary>
        ObservableCollection<Server> OtherHypervisors { get; set; }

        /// <summary>
        /// Gets or sets the list of VCenter Servers
        /// </summary>
        ObservableCollection<Server> VCenters { get; set; }

        /// <summary>
        /// Gets or sets the list of servers which servers which have been scanned by
        /// active dierectory will be replaced by discovery results
        /// </summary>
        ObservableCollection<Server> AdScannedResults { get; set; }

        /// <summary>
        /// Create de CIO Report
        /// </summary>
        Task CreateReport(string filepath);

        /// <summary>
        /// Add the local server to the production variables
        /// </summary>
        /// <param name="localServerAddress">The local server to add</param>
        Task AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localServerAddress = null);

        /// <summary>
        /// Add a Wmi Server to the server discovery
        /// </summary>
        Task AddWmiServer(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);

        /// <summary>
        /// Add a SSh server to the server discovery
        /// </summary>
        Task AddSshServer(string serverAddress, string elevationMethod, string username, SecureString password, SecureString sudoPassword, string suUsername, SecureString suPassword, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);

        /// <summary>
        /// Add a VCenter server to the server discovery
        /// </summary>
        Task AddVCenterTarget(string serverAddress, string username, SecureString password, List<VCenter.Datacenter> selectedDatacenters, List<VCenter.Cluster> selectedClusters, string vCenterInstanceUuid, bool captureGuestVmPerformance, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport);

        /// <summary>
        /// Clear discovery data
        /// </summary>
        Task ClearDiscoveryData();

        /// <summary>
        /// Load saved settings off the disk
        /// </summary>
        Task<GartaTro.SyvoVel.DomainObjects.Settings.SavedSettings> LoadSavedSettings(CancellationToken cancellationToken);

        /// <summary>
        /// Get host names for hosts in the same cluster as another host
        /// </summary>
        IEnumerable<string> GetClusterNodeSiblingHostnames(string addedServerAddress);

        /// <summary>
        /// Get SSL verification result
        /// </summary>
        Task<SslVerificationResult> GetSslVerificationResult(
            CommunicationProtocol communicationProtocol,
            string serverAddress,
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progressReport);

        /// <summary>
        /// Return whether or not the server is an ESXi host
        /// </summary>
        Task<bool> IsEsxiServer(string serverAddress, CancellationToken cancellationToken);

        /// <summary>
        /// Scan Active Directory for all servers
        /// </summary>
        /// <param name="serversOnly">if true only servers should be returned otherwise return all computers</param>
        Task ScanActiveDirectory(string domain, string username, SecureString password, bool serversOnly, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string adServer = null);

        /// <summary>
        /// Remove AD Results
        /// </summary>
        void RemoveAdScannedResults(List<Server> servers);
    }
}
