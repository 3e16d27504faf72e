/*
 * Holds the servers found during discovery in separate observable lists and turns user input into
 * discovery calls. Each Add method builds a remote credential, asks the server controller to
 * discover machines, sorts each result into one list and records the target in saved settings. An
 * Active Directory scan fills a separate list of candidates that can be removed later. Duplicate
 * checks, the collection run name and the inventory report all read the same lists, so every
 * change goes through this instance. Clearing empties the lists and the controller's temporary
 * data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using SeltaRio.SyvoVel.Shared;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.Controllers.vCenter;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Exceptions;
using GartaTro.SyvoVel.DomainObjects.Settings;
using GartaTro.SyvoVel.DomainObjects.VCenter;
using Cluster = GartaTro.SyvoVel.DomainObjects.VCenter.Cluster;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    /// <summary>
    /// All lists and the run name are shared state, so the Add methods and the scan read and change
    /// them in whatever order they are called.
    /// </summary>
    public class ServerDiscoveryModel : IServerDiscoveryModel
    {
        /// <summary>
        /// Collaborators set once by the constructor; being readonly, none is replaced afterwards.
        /// </summary>
        private readonly IInventoryReportController _inventoryReportController;
        private readonly IServerController _serverController;
        private readonly IMetaConfiguration _metaConfiguration;
        private readonly ISavedSettingsController _savedSettingsController;
        private readonly ISyvoVelConfigModel _syvoVelConfigModel;
        private readonly ITrace _logger;
        private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
        private readonly ISslVerificationService _sslVerificationService;
        private readonly IRemoteCredentialController _remoteCredentialController;
        private readonly IServerContentController _serverContentController;

        public ServerDiscoveryModel(
            IInventoryReportController inventoryReportController, 
            IServerController serverController, 
            IMetaConfiguration metaConfiguration,
            ISavedSettingsController savedSettingsController,
            ISyvoVelConfigModel syvoVelConfigModel,
            IRemoteCredentialController remoteCredentialController,
            ITrace logger,
            IStepProgressHandlerFactory stepProgressHandlerFactory,
            ISslVerificationService sslVerificationService,
            IServerContentController serviceContentController 
            )
        {
            _inventoryReportController = inventoryReportController;
            _serverController = serverController;
            _metaConfiguration = metaConfiguration;
            _savedSettingsController = savedSettingsController;
            _syvoVelConfigModel = syvoVelConfigModel;
            _logger = logger;
            _stepProgressHandlerFactory = stepProgressHandlerFactory;
            _sslVerificationService = sslVerificationService;
            _remoteCredentialController = remoteCredentialController;
            _serverContentController = serviceContentController;

            // Every list starts empty, so the duplicate checks and the report never see a null
            // list unless a caller replaces one through its public setter.
            PhysicalServers = new ObservableCollection<Server>();
            HyperVs = new ObservableCollection<Server>();
            TargetedVirtualMachines = new ObservableCollection<Server>();
            OtherHypervisors = new ObservableCollection<Server>();
            VCenters = new ObservableCollection<Server>();
            AdScannedResults = new ObservableCollection<Server>();
        }

        public ObservableCollection<Server> PhysicalServers { get; set; }
        public ObservableCollection<Server> HyperVs { get; set; }
        public ObservableCollection<Server> TargetedVirtualMachines { get; set; }
        public ObservableCollection<Server> OtherHypervisors { get; set; }
        public ObservableCollection<Server> VCenters { get; set; }
        public ObservableCollection<Server> AdScannedResults { get; set; }

        /// <summary>
        /// Builds the report from every target list except AdScannedResults, since scanned
        /// candidates are not yet targets.
        /// </summary>
        public async Task CreateReport(string filepath)
        {
            // The token cancels the report after 30 seconds, whatever token the caller holds.
            using (var cancellationTokenSource = new CancellationTokenSource(new TimeSpan(0, 0, 30)))
            {
                // The user name is first name, a space, then last name, so empty parts still leave
                // the space.
                var username = _metaConfiguration.UserDisplayFirstName + " " + _metaConfiguration.UserDisplayLastName;
                // Lists are joined in a fixed order: physical, Hyper-V, virtual machines, other
                // hypervisors, then vCenters.
                var servers = PhysicalServers.Concat(HyperVs).Concat(TargetedVirtualMachines).Concat(OtherHypervisors).Concat(VCenters).ToList();
                await _inventoryReportController.CreateReport(filepath, username, servers, _syvoVelConfigModel.Configuration.Value.Anonymize, cancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Discovers the machine this program runs on over WMI; a null address is passed straight
        /// to discovery, and the credential is requested with no user name.
        /// </summary>
        public async Task AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localServerAddress = null)
        {
            var remoteCredential = await _remoteCredentialController.Get(CommunicationProtocol.Wmi, null);
            var servers = await _serverController.Discover(localServerAddress, remoteCredential, cancellationToken, progressReport);
            // Each discovered server may set the run name before it is stored, and the local
            // system is recorded in saved settings for each server.
            foreach (var server in servers)
            {
                TryUpdateCollectorRunName(server.Name);
                this.AddToServerCollection(server);
                await _savedSettingsController.AddLocalSystem(cancellationToken, localServerAddress);
            }
        }

        /// <summary>
        /// Adds a Windows target over WMI, unless DNS shows the address is this machine, in which
        /// case the local path is taken instead.
        /// </summary>
        public async Task AddWmiServer(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            // The duplicate check runs before any network call and compares against ServerAddress
            // in the non-vCenter lists.
            if (this.HostAlreadyExists(serverAddress))
            {
                throw new DuplicateServerException(serverAddress);
            }

            IPHostEntry localhostIpHost = null;
            IPHostEntry serverAddressIpHost = null;
            // A DNS failure for either name is only logged, both entries stay null, and the
            // address is treated as remote.
            try
            {
                localhostIpHost = await Dns.GetHostEntryAsync(Environment.MachineName);
                serverAddressIpHost = await Dns.GetHostEntryAsync(serverAddress);
            }
            catch (Exception e)
            {
                _logger.Debug($"Unable to get DNS address for {serverAddress}. Following AddWmiServer() default behaviour.", e);
            }

            // If the two resolved host names match, ignoring case, the given user name and
            // password are dropped and AddLocalServer handles the address.
            if (localhostIpHost != null &&
                serverAddressIpHost != null &&
                serverAddressIpHost.HostName.Equals(localhostIpHost.HostName, StringComparison.CurrentCultureIgnoreCase))
            {
                await AddLocalServer(cancellationToken, progressReport, serverAddress);
                return;
            }


            var remoteCredential = await _remoteCredentialController.Get(CommunicationProtocol.Wmi, username, password);
            var servers = await _serverController.Discover(serverAddress, remoteCredential, cancellationToken, progressReport);
            // The target is saved under the address the user typed, once for each discovered
            // server.
            foreach (var server in servers)
            {
                TryUpdateCollectorRunName(server.Name);
                this.AddToServerCollection(server);
                await _savedSettingsController.AddTarget(serverAddress, username, CommunicationProtocol.Wmi, cancellationToken);
            }
        }

        /// <summary>
        /// Adds a target over SSH, choosing the elevation method from which of the optional values
        /// are filled in.
        /// </summary>
        public async Task AddSshServer(string serverAddress, string elevationMethod, string username, SecureString password, SecureString sudoPassword, string suUsername, SecureString suPassword, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            // A blank or whitespace-only method is not parsed and stays NonePrivileged; a
            // non-blank name is parsed ignoring case, so "sudo" matches Sudo, and an unknown name
            // throws.
            SshElevationMethod parsedElevationMethod = SshElevationMethod.NonePrivileged; 
            if (!string.IsNullOrWhiteSpace(elevationMethod) && !Enum.TryParse(elevationMethod, true, out parsedElevationMethod)) {
                throw new ArgumentOutOfRangeException(nameof(elevationMethod));
            }

            if (this.HostAlreadyExists(serverAddress))
            {
                throw new DuplicateServerException(serverAddress);
            }

            IRemoteCredential remoteCredential = null;
            // With no su user and no method given, a non-empty sudo password selects Sudo and the
            // login user is reused as the elevated user; otherwise no elevation.
            if (string.IsNullOrEmpty(suUsername) && string.IsNullOrWhiteSpace(elevationMethod))
            {
                remoteCredential = await _remoteCredentialController.GetSsh(sudoPassword == null || sudoPassword.Length == 0 ? SshElevationMethod.NonePrivileged : SshElevationMethod.Sudo, username, password, username, sudoPassword);
            }
            else if (!string.IsNullOrEmpty(suUsername) && parsedElevationMethod == SshElevationMethod.NonePrivileged)
            {
                remoteCredential = await _remoteCredentialController.GetSsh(SshElevationMethod.Su, username, password, suUsername, suPassword);
            }
            else
            {
                remoteCredential = await _remoteCredentialController.GetSsh(parsedElevationMethod, username, password, suUsername, suPassword);
            }

            var servers = await _serverController.Discover(serverAddress, remoteCredential, cancellationToken, progressReport);
            foreach (var server in servers)
            {
                TryUpdateCollectorRunName(server.Name);
                this.AddToServerCollection(server);
                // The saved target keeps the parsed method and su user but not the sudo choice
                // made above, so a method inferred from the sudo password is stored as
                // NonePrivileged.
                await _savedSettingsController.AddTarget(serverAddress, username, CommunicationProtocol.Ssh, cancellationToken, parsedElevationMethod, suUsername);
            }
        }

        /// <summary>
        /// Adds a vCenter target, limiting discovery to the hosts and datastores of the chosen
        /// datacenters and clusters.
        /// </summary>
        public async Task AddVCenterTarget(string serverAddress, string username, SecureString password, 
            List<Datacenter> selectedDatacenters, List<Cluster> selectedClusters, 
            string vCenterInstanceUuid, bool captureGuestVmPerformance,
            CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            try
            {
                // Duplicates are found by vCenter instance UUID rather than by address, so the
                // same vCenter under another name is still refused.
                if (this.VCenterAlreadyExists(vCenterInstanceUuid))
                {
                    throw new DuplicateServerException(serverAddress);
                }

                var remoteCredential = await _remoteCredentialController.Get(CommunicationProtocol.ApiMetricService, username, password);

                var filterData = BuildVCenterFilterData(selectedDatacenters, selectedClusters, vCenterInstanceUuid, captureGuestVmPerformance);

                var filter = _serverController.GetServerFilter(remoteCredential, filterData);

                var servers = await _serverController.Discover(serverAddress, remoteCredential, cancellationToken, progressReport, filter);
                // The run name comes from the address the user typed, not from a discovered server
                // name, and is set before any server is stored.
                TryUpdateCollectorRunName(serverAddress);
                foreach (var server in servers)
                {
                    this.AddToServerCollection(server);
                }

                // The target is saved once after all servers are stored, even when discovery
                // returns none.
                await _savedSettingsController.AddTarget(serverAddress, username, CommunicationProtocol.ApiMetricService, cancellationToken, null, null, captureGuestVmPerformance);
            }
            catch (Exception e)
            {
                _logger.Error($"Failed to connect to vCenter at {serverAddress}", e);
                throw;
            }
        }

        /// <summary>
        /// Scans Active Directory and replaces the candidate list with machines not already
        /// targeted.
        /// </summary>
        public async Task ScanActiveDirectory(string domain, string username, SecureString password, bool serversOnly,
                                              CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string adServer = null)
        {
            var ldapPath = GenerateLdapPath(domain, adServer);

            var remoteCredential = await _remoteCredentialController.Get(CommunicationProtocol.ActiveDirectory, username, password);

            _logger.Debug($"Performing active directory scan for LDAP {ldapPath}.");

            // The ServersOnly flag travels to the controller inside this dictionary, which becomes
            // the discovery filter.
            var otherData = new Dictionary<string, object>
            {
                {"ServersOnly", serversOnly }
            };

            var filter = _serverController.GetServerFilter(remoteCredential, otherData);

            // Candidates are dropped when their Name matches a target's ServerAddress, ignoring
            // case, then sorted by name.
            var results = (await _serverController.Discover(ldapPath, remoteCredential, cancellationToken, progressReport, filter))
                .Where(server => !this.HostAlreadyExists(server.Name)).OrderBy(server => server.Name).ToList();

            // The old candidates are cleared only after discovery succeeds, so a failed scan
            // leaves the previous list in place.
            this.AdScannedResults.Clear();
            foreach (var server in results)
            {
                this.AdScannedResults.Add(server);
            }
        }

        private string GenerateLdapPath(string domain, string adServer)
        {
            // Spaces around each dot-separated part are removed first, so " ad . example " becomes
            // "ad.example".
            domain = string.Join(".", domain?.Split('.').Select(domainPart => domainPart.Trim()));
            var trimmedDomain = domain.Trim();

            if (trimmedDomain.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase))
            {
                var ldapServer = trimmedDomain.Substring("LDAP://".Length);
                if (ldapServer.IndexOf('/') >= 0)
                {
                    return trimmedDomain;
                }

                if (ldapServer.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                {
                    var ldapServerDomain = string.Join(".", ldapServer.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(segment => segment.Trim())
                        .Where(segment => segment.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                        .Select(segment => segment.Substring("DC=".Length)));

                    // If no DC part has a value, the input falls through and is treated as a
                    // dotted host name.
                    if (!string.IsNullOrWhiteSpace(ldapServerDomain))
                    {
                        return $"LDAP://{ldapServerDomain}/{ldapServer}";
                    }
                }

                var ldapPathParts = ldapServer.Split('.')
                    .Select(segment => segment.Trim())
                    .Where(segment => !string.IsNullOrWhiteSpace(segment))
                    .ToArray();

                if (!ldapPathParts.Any())
                {
                    return string.Empty;
                }

                var ldapPathString = string.Join(",", ldapPathParts.Select(segment => "DC=" + segment));
                return $"LDAP://{ldapServer}/{ldapPathString}";
            }

            var ldapPathPartsFromPlainDomain = trimmedDomain.Split('.')
                .Select(segment => segment.Trim())
                .Where(segment => !string.IsNullOrWhiteSpace(segment))
                .ToArray();

            if (!ldapPathPartsFromPlainDomain.Any())
            {
                return string.Empty;
            }

            // "ad.example.com" gives "DC=ad,DC=example,DC=com", with the domain itself as host
            // unless adServer is given.
            var ldapPath = string.Join(",", ldapPathPartsFromPlainDomain.Select(segment => "DC=" + segment));
            if (!string.IsNullOrWhiteSpace(adServer))
            {
                return $"LDAP://{adServer}/{ldapPath}";
            }

            return $"LDAP://{trimmedDomain}/{ldapPath}";
        }

        /// <summary>
        /// Collects the host and datastore IDs of the chosen datacenters and clusters into the
        /// dictionary that becomes the vCenter discovery filter.
        /// </summary>
        Dictionary<string, object> BuildVCenterFilterData(List<Datacenter> selectedDatacenters, List<Cluster> selectedClusters, string vCenterInstanceUuid, bool captureGuestVmPerformance)
        {
            // Entries with null ID lists are skipped, and overlaps are removed; datacenter hosts
            // h1,h2 and cluster hosts h2,h3 give h1,h2,h3.
            var hostSystemManagedObjectIds = selectedDatacenters.Where(datacenter => datacenter.HostSystemManagedObjectIds != null)
                .SelectMany(datacenter => datacenter.HostSystemManagedObjectIds)
                .Concat(selectedClusters.Where(cluster => cluster.HostSystemManagedObjectIds != null)
                .SelectMany(cluster => cluster.HostSystemManagedObjectIds)).Distinct().ToArray();

            var datastoreManagedObjectIds = selectedDatacenters.Where(datacenter => datacenter.DatastoreManagedObjectIds != null)
                .SelectMany(datacenter => datacenter.DatastoreManagedObjectIds)
                .Concat(selectedClusters.Where(cluster => cluster.DatastoreManagedObjectIds != null)
                .SelectMany(cluster => cluster.DatastoreManagedObjectIds)).Distinct().ToArray();

            return new Dictionary<string, object>
            {
                { "VCenterInstanceUuid", vCenterInstanceUuid },
                { "HostSystemManagedObjectIds", hostSystemManagedObjectIds },
                { "DatastoreManagedObjectIds", datastoreManagedObjectIds },
                { "CaptureGuestVmPerformance", captureGuestVmPerformance },
            };
        }

        /// <summary>
        /// Empties the five target lists but leaves AdScannedResults, then clears the controller's
        /// temporary data with no way to cancel it.
        /// </summary>
        public async Task ClearDiscoveryData()
        {
            this.PhysicalServers.Clear();
            this.HyperVs.Clear();
            this.TargetedVirtualMachines.Clear();
            this.OtherHypervisors.Clear();
            this.VCenters.Clear();
            await _serverController.ClearTemporaryData(CancellationToken.None);
        }

        public async Task<GartaTro.SyvoVel.DomainObjects.Settings.SavedSettings> LoadSavedSettings(CancellationToken cancellationToken)
        {
            return await _savedSettingsController.Load(cancellationToken);
        }

        /// <summary>
        /// Lists the other nodes of the cluster that the given Hyper-V host belongs to, leaving out
        /// nodes already added as Hyper-V targets.
        /// </summary>
        public IEnumerable<string> GetClusterNodeSiblingHostnames(string addedServerAddress)
        {
            // The host is found by exact, case-sensitive ServerAddress; a missing host or a
            // cluster with no name yields an empty list.
            var addedHyperV = HyperVs.FirstOrDefault(hyperV => hyperV.ServerAddress == addedServerAddress);
            if (addedHyperV?.Cluster?.Name == null)
                return new List<string>();

            // A node counts as added only if a Hyper-V target has the same name, domain and
            // cluster name, ignoring case.
            return addedHyperV.Cluster.NodeHostnames.Where(hostname =>
                !HyperVs.Any(hypervisor =>
                    hypervisor.Cluster != null &&
                    hypervisor.Cluster.Name != null &&
                    hypervisor.Name.Equals(hostname, StringComparison.CurrentCultureIgnoreCase) &&
                    hypervisor.Domain.Equals(addedHyperV.Domain, StringComparison.CurrentCultureIgnoreCase) &&
                    hypervisor.Cluster.Name.Equals(addedHyperV.Cluster.Name, StringComparison.CurrentCultureIgnoreCase)
                )
            );
        }

        /// <summary>
        /// Checks the certificate only for vCenter (ApiMetricService) addresses and returns null
        /// for every other protocol.
        /// </summary>
        public async Task<SslVerificationResult> GetSslVerificationResult(CommunicationProtocol communicationProtocol, string serverAddress, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            if (communicationProtocol == CommunicationProtocol.ApiMetricService)
            {
                // The handler is given three steps: an empty first step, the verification step and
                // completion.
                var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 3, _logger);
                progressHandler.NextStep("");
                progressHandler.NextStep("Verifying SSL Certificate...");
                // The address is placed directly into the URL, so any port it carries is kept.
                var urlToVerify = new Uri($"https://{serverAddress}/sdk/vimService?wsdl");
                var verificationResult = await _sslVerificationService.Verify(urlToVerify, cancellationToken);
                progressHandler.Complete("SSL Certificate Verification Complete.");
                return verificationResult;
            }
            return null;
        }

        /// <summary>
        /// True when the about info reports the Server API type, read from the address with no
        /// credential.
        /// </summary>
        public async Task<bool> IsEsxiServer(string serverAddress, CancellationToken cancellationToken)
        {
            var serverAboutInfo = await _serverContentController.GetAboutInfo(serverAddress, cancellationToken);
            return serverAboutInfo.ApiType == ApiType.Server;
        }
        /// <summary>
        /// Removes each given server from the candidates; servers not in the list are ignored.
        /// </summary>
        public void RemoveAdScannedResults(List<Server> servers)
        {
            foreach (var server in servers)
            {
                AdScannedResults.Remove(server);
            }
        }
        /// <summary>
        /// Sets the collection run name only while no physical server is stored, reading the
        /// configuration, changing it and assigning it back.
        /// </summary>
        void TryUpdateCollectorRunName(string collectorRunName)
        {
            // Because it runs before the server is stored, the first physical server still sets
            // the name; Hyper-V or vCenter additions keep overwriting it until one exists.
            if (PhysicalServers.Count <= 0)
            {
                var config = _syvoVelConfigModel.Configuration.Value;
                config.CollectionRunName = collectorRunName;
                _syvoVelConfigModel.Configuration.Value = config;
            }
        }
        /// <summary>
        /// Order matters: the hypervisor checks come first, so a virtual Hyper-V host goes to
        /// HyperVs, and any ApiMetricService server goes to VCenters whatever its other flags.
        /// </summary>
        private void AddToServerCollection(Server server)
        {
            if (server.IsHypervisor && server.RemoteCredential.CommunicationProtocol == CommunicationProtocol.Wmi)
            {
                this.HyperVs.Add(server);
            }
            else if (server.IsHypervisor && server.RemoteCredential.CommunicationProtocol == CommunicationProtocol.Ssh)
            {
                this.OtherHypervisors.Add(server);
            }
            else if (server.RemoteCredential.CommunicationProtocol == CommunicationProtocol.ApiMetricService)
            {
                this.VCenters.Add(server);
            }
            else if (server.IsVirtual)
            {
                this.TargetedVirtualMachines.Add(server);
            }
            else
            {
                this.PhysicalServers.Add(server);
            }
        }

        /// <summary>
        /// Compares ServerAddress ignoring case across the four lists other than VCenters, so a
        /// vCenter address does not count as a duplicate here.
        /// </summary>
        private bool HostAlreadyExists(string host)
        {
            return this.PhysicalServers.Any(physicalServer => host.Equals(physicalServer.ServerAddress, StringComparison.OrdinalIgnoreCase))
                 || this.TargetedVirtualMachines.Any(virtualMachine => host.Equals(virtualMachine.ServerAddress, StringComparison.OrdinalIgnoreCase))
                 || this.HyperVs.Any(hyperV => host.Equals(hyperV.ServerAddress, StringComparison.OrdinalIgnoreCase))
                 || this.OtherHypervisors.Any(virtualMachine => host.Equals(virtualMachine.ServerAddress, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Matches the UUID stored under "VCenterInstanceUuid" in each vCenter's attributes,
        /// ignoring case; vCenters without attributes never match.
        /// </summary>
        private bool VCenterAlreadyExists(string vCenterInstanceUuid)
        {
            return this.VCenters.Any(server => server.ServerAttributes != null
                && server.ServerAttributes.TryGetValue("VCenterInstanceUuid", out var value)
                && vCenterInstanceUuid.Equals(value, StringComparison.OrdinalIgnoreCase));
        }
    }
}
