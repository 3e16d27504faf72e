/*
 * Keeps an in-memory store of discovered network devices and runs discovery and credentialed scans
 * against it. The discovery methods (directory query, network sweep, JSON import) return candidate
 * lists with SSL certificate status filled in, but they do not store them.
 * ProcessDiscoveryScanResult probes the approved devices and stores them, merging entries that
 * share an IP address or hostname. The SSH, WMI and vCenter entry points pick stored devices by id
 * and put them on a queue. A fixed number of workers then try each credential in turn, gather
 * inventory, re-index the device and report every status change through the onUpdate callback. One
 * lock guards the device list, its three lookup indexes and the shared scan counters.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.CredentialManagement;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.ExcelGeneration;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.Contracts;
using GartaTro.RapidDiscovery.Orchestrator.Exceptions;
using GartaTro.RapidDiscovery.Orchestrator.QueryBuilders;
using GartaTro.RapidDiscovery.Orchestrator.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using GartaTro.Ssh.Client.Exceptions;
using Exceptions = GartaTro.RapidDiscovery.Orchestrator.Exceptions;
using AdConstants = GartaTro.AssetType.DiscoveryActiveDirectory.Common;
using AdExceptions = GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions;
using ActiveDirectory = GartaTro.AssetType.DiscoveryActiveDirectory;
using AdInformation = GartaTro.AssetType.DiscoveryActiveDirectory.Common.ActiveDirectoryInformation;
using NetworkSweep = GartaTro.AssetType.DiscoveryNetworkSweep;
using DiscoveryOptions = GartaTro.AssetType.DiscoveryNetworkSweep.Common.DiscoveryNetworkSweepOptions;
using NetworkSweepVm = GartaTro.AssetType.DiscoveryNetworkSweep.Models;

#endregion

namespace GartaTro.RapidDiscovery.Orchestrator
{
    /// <summary>
    /// GetCredentials is called without a qualifier and is not declared here, so it is inherited
    /// from CredentialGroupsManager, which is constructed with the name "RapidDiscovery".
    /// </summary>
    public class RapidDiscoveryOrchestrator : CredentialGroupsManager, IRapidDiscoveryOrchestrator
    {
        //These consts indicate the names in the RapidDiscoveryScanStatusHelper default texts "{0} Failed..."
        private const string WmiConst = "WMI";
        private const string SshConst = "SSH";
        private const string VCenterConst = "vCenter";
        /// <summary>
        /// Formatted with a device's IP address or hostname by VerifyDeviceSslCertificate to form
        /// the HTTPS probe address.
        /// </summary>
        private const string VCenterSslVerificationUrl = "https://{0}/sdk/vimService?wsdl";
        private const string SslCertificateStatusValid = "Valid";
        private const string SslCertificateStatusInvalid = "Invalid";
        private readonly ICollectorSession _session;
        private readonly ITrace _trace;
        private readonly IRapidDiscoveryFileProvider _fileProvider;
        private readonly ILambdaBuilder _lambdaBuilder;
        private readonly ISslVerificationService _sslVerificationService;
        /// <summary>
        /// Main store of devices in insertion order. The three dictionaries below index the same
        /// objects and must stay in step with it; AddDevice and RemoveDevices keep them so while
        /// holding _lock.
        /// </summary>
        private readonly List<RapidDiscoveryDevice> _devices = new List<RapidDiscoveryDevice>();
        /// <summary>
        /// Index by Id; a device with a blank Id is never put here, so GetDevice cannot find it.
        /// </summary>
        private readonly ConcurrentDictionary<string, RapidDiscoveryDevice> _devicesById = new ConcurrentDictionary<string, RapidDiscoveryDevice>();
        /// <summary>
        /// Index by IP address string, the first lookup AddDevice makes when deciding whether to
        /// merge; keys compare with the default case-sensitive ordinal comparer.
        /// </summary>
        private readonly ConcurrentDictionary<string, RapidDiscoveryDevice> _devicesByIpAddress = new ConcurrentDictionary<string, RapidDiscoveryDevice>();
        /// <summary>
        /// Index by hostname, consulted only when the IP is blank or not indexed; "HOST1" and
        /// "host1" are separate keys under the default comparer.
        /// </summary>
        private readonly ConcurrentDictionary<string, RapidDiscoveryDevice> _devicesByHostname = new ConcurrentDictionary<string, RapidDiscoveryDevice>();
        /// <summary>
        /// Display text for each (source, status) pair, filled once by StatusDictionary; a null
        /// source holds the statuses that do not depend on a protocol.
        /// </summary>
        private readonly ConcurrentDictionary<(string Source, RapidDiscoveryScanStatus Status), string> _statusesDictionary = new ConcurrentDictionary<(string, RapidDiscoveryScanStatus), string>();
        /// <summary>
        /// Guards _devices, the three indexes and the counters of a running scan's result. Monitor
        /// locks are re-entrant, which AddDevice relies on when it calls RemoveDevices, and
        /// RemoveDevices relies on when it calls GetDevice, while already holding it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Number of worker tasks each scan starts; it is also part of the progress step count in
        /// ExecuteDeviceScansAsync.
        /// </summary>
        private readonly int _concurrencyLevel;

        public RapidDiscoveryOrchestrator(ICollectorSession session, IRapidDiscoveryFileProvider fileProvider, ILambdaBuilder lambdaBuilder = null, ISslVerificationService sslVerificationService = null) : base(session, "RapidDiscovery")
        {
            // Task.Factory.Scheduler is null for a factory built without a specific scheduler, and
            // then 10 workers are used.
            _concurrencyLevel = Task.Factory.Scheduler?.MaximumConcurrencyLevel ?? 10;
            _session = session;
            _trace = new ContextLogger(_session.Log, "Rapid Discovery Orchestrator");
            // Each collaborator left null is replaced by its default implementation; the SSL
            // verification service is built with true as its argument.
            _fileProvider = fileProvider ?? new RapidDiscoveryFileProvider();
            _lambdaBuilder = lambdaBuilder ?? new LambdaBuilder();
            _sslVerificationService = sslVerificationService ?? new SslVerificationService(true);
        }

        /// <summary>
        /// Passes a null file provider, so all three optional collaborators take their defaults.
        /// </summary>
        public RapidDiscoveryOrchestrator(ICollectorSession session) : this(session, null)
        {
        }

        /// <summary>
        /// Serializes the current device list into one JSON entry named devices.json, hands it to
        /// the consumer and then commits. Add is awaited before CommitAsync, so the entry is
        /// already with the consumer when the commit runs.
        /// </summary>
        public async Task Commit(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));
            var item = new TempFile(null, "devices.json", EntryDataTypes.Json);
            // ReferenceLoopHandling.Ignore drops any property that would loop back to an object
            // already being serialized, so cyclic references between device objects do not throw.
            await item.AddContent(JToken.FromObject(GetDevices(), new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
            await consumer.Add(item, cancellationToken);
            await consumer.CommitAsync(progress, cancellationToken);
        }

        /// <summary>
        /// Connects to the directory with the given path, credentials and DNS servers, then queries
        /// computer records under the chosen organizational units. It maps them to devices and
        /// fills their SSL status. The result is returned, not stored; approved entries are added
        /// later through ProcessDiscoveryScanResult. The two progress steps are the connection and
        /// the query.
        /// </summary>
        public async Task<List<RapidDiscoveryDevice>> DoActiveDirectoryDiscovery(ActiveDirectoryScanOptions adScanOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                var handler = new StepProgressHandler(progress, 2, _trace);
                var config = new AdConstants.ActiveDirectoryConfiguration
                {
                    GetOrganizationalUnitsOnConnect = adScanOptions.GetOrganizationalUnitsOnConnect,
                    AdPath = adScanOptions.AdPath,
                    Username = adScanOptions.Username,
                    Password = adScanOptions.Password,
                    DnsServers = adScanOptions.DnsServers,
                };

                var adTarget = await _session.MakeAssetConnectionAsync(config, handler.NextStepProgress(), cancellationToken);
                var adResultData = await adTarget.QueryAsync<IEnumerable<ActiveDirectory.ComputerRecord>>(adScanOptions.OrganizationalUnits, handler.NextStepProgress(), cancellationToken);

                var devices = ObjectMapper.Mapper.Map<IEnumerable<ActiveDirectory.ComputerRecord>, IEnumerable<RapidDiscoveryDevice>>(adResultData).ToList();
                devices = (await GetSslCertificateStatus(devices, cancellationToken)).ToList();
                handler.Complete();
                return devices;
            }
            catch (AdExceptions.ActiveDirectoryAuthenticationFailedException adAuthenticationFailedException)
            {
                // An authentication failure is logged and rethrown as the orchestrator's
                // authentication exception. That exception carries the directory exception's inner
                // exception, not the directory exception itself. Any other failure is logged and
                // rethrown unchanged.
                _trace.Error(adAuthenticationFailedException.Message, adAuthenticationFailedException);
                throw new Exceptions.RapidDiscoveryOrchestratorAuthenticationException(adAuthenticationFailedException.Message, adAuthenticationFailedException.InnerException);
            }
            catch (Exception adFailedException)
            {
                _trace.Error(adFailedException.Message, adFailedException);
                throw;
            }
        }

        /// <summary>
        /// Sweeps the address range in networkMask, probing port 22 under the Linux label and port
        /// 135 under the Windows label, and resolves hostnames through dnsServers. It returns the
        /// mapped devices with SSL status; nothing is stored. Three progress steps: the connection,
        /// the query, and one advanced after the query while mapping and SSL checks run.
        /// </summary>
        public async Task<List<RapidDiscoveryDevice>> DoNetworkDiscovery(IPAddress[] dnsServers, string networkMask, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                var config = new NetworkSweep.Configuration.DiscoveryNetworkSweepConfig();
                var networkSweepProgress = new StepProgressHandler(progress, 3, _trace);
                var networkSweepTarget = await _session.MakeAssetConnectionAsync(config, networkSweepProgress.NextStepProgress(), cancellationToken);
                var options = new DiscoveryOptions
                {
                    Range = networkMask,
                    DoHostnameLookup = true,
                    IncludeInvalidHosts = false,
                    IncludeInvalidTargets = true,
                    Protocols = new[]
                    {
                        new KeyValuePair<string, ushort>(Language.RapidDiscoveryOrchestrator_Linux, 22),
                        new KeyValuePair<string, ushort>(Language.RapidDiscoveryOrchestrator_Windows, 135),
                    },
                    DnsServers = dnsServers,
                };

                var networkSweepResultData = await networkSweepTarget.QueryAsync<IEnumerable<NetworkSweepVm.DiscoverData>>(options, networkSweepProgress.NextStepProgress(), cancellationToken);
                networkSweepProgress.NextStep();
                var devices = ObjectMapper.Mapper.Map<IEnumerable<NetworkSweepVm.DiscoverData>, IEnumerable<RapidDiscoveryDevice>>(networkSweepResultData).ToList();
                devices = (await GetSslCertificateStatus(devices, cancellationToken)).ToList();
                networkSweepProgress.Complete();
                return devices;
            }
            catch (Exception other)
            {
                _trace.Error(other.Message, other);
                throw;
            }
        }

        /// <summary>
        /// Probes and stores the approved devices through AddDevices. It returns how many became
        /// new entries rather than merges into existing ones, with the int count cast to uint.
        /// </summary>
        public async Task<uint> ProcessDiscoveryScanResult(IEnumerable<RapidDiscoveryDevice> approvedDevices, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                return (uint)await AddDevices(approvedDevices, progress, cancellationToken);
            }
            catch (Exception e)
            {
                _trace.Error(e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Runs the SSL check at the same time for every device whose category is Linux, VCenter or
        /// VCenterOther, and writes SslCertificateStatus into those objects in place; other
        /// categories are skipped. The same list instance is returned, and null or empty input
        /// comes back at once. The boolean each check returns is not used.
        /// </summary>
        private async Task<IList<RapidDiscoveryDevice>> GetSslCertificateStatus(IList<RapidDiscoveryDevice> foundDevices, CancellationToken cancellationToken)
        {
            if (foundDevices == null || !foundDevices.Any())
            {
                return foundDevices;
            }

            var tasks = foundDevices
                .Where(device =>
                    device.OperatingSystemCategory == Language.RapidDiscoveryOrchestrator_Linux ||
                    device.OperatingSystemCategory == Language.RapidDiscoveryOrchestrator_VCenter ||
                    device.OperatingSystemCategory == Language.RapidDiscoveryOrchestrator_VCenterOther)
                .Select(device => VerifyDeviceSslCertificate(device, cancellationToken));

            await Task.WhenAll(tasks);
            return foundDevices;
        }

        public Task<RapidDiscoveryScanResult> DoSshScan(IEnumerable<string> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Keeps the stored devices whose Id equals any target id; ids that match nothing are
            // ignored. An empty selection reaches the Enforce.NotNullOrEmpty check in
            // ExecuteDeviceScansAsync. The WMI and vCenter entry points below differ only in the
            // scan type they pass.
            var devices = _devices.Where(device => targets.Any(targetId => targetId.Equals(device.Id))).ToArray();
            return ExecuteDeviceScansAsync(DeviceScanType.SSH, devices, credentialGroups.ToArray(), onDeviceUpdateAction, progress, cancellationToken);
        }

        public Task<RapidDiscoveryScanResult> DoWmiScan(IEnumerable<string> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var devices = _devices.Where(device => targets.Any(targetId => targetId.Equals(device.Id))).ToArray();
            return ExecuteDeviceScansAsync(DeviceScanType.WMI, devices, credentialGroups.ToArray(), onDeviceUpdateAction, progress, cancellationToken);
        }

        public Task<RapidDiscoveryScanResult> DoVCenterScan(IEnumerable<string> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var devices = _devices.Where(device => targets.Any(targetId => targetId.Equals(device.Id))).ToArray();
            return ExecuteDeviceScansAsync(DeviceScanType.vCenter, devices, credentialGroups.ToArray(), onDeviceUpdateAction, progress, cancellationToken);
        }

        /// <summary>
        /// Writes the stored devices as indented JSON, with IP addresses and enums written through
        /// their converters and null properties left out. Any failure, including one from the file
        /// provider, is logged and rethrown wrapped in RapidDiscoveryOrchestratorException.
        /// </summary>
        public async Task ExportDevices(string jsonFilename)
        {
            try
            {
                var jsonSerializerSettings = new JsonSerializerSettings();
                jsonSerializerSettings.Converters.Add(new IpAddressConverter());
                jsonSerializerSettings.Converters.Add(new StringEnumConverter());
                jsonSerializerSettings.Formatting = Formatting.Indented;
                jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;

                //This Serializer does not have NullValueHandling.Include set
                //due to RapidDiscoveryDeviceStatus being instantiated with no parameters in constructor
                //and serialized as an empty RapidDiscoveryDeviceStatus object 
                var jsonContent = JsonConvert.SerializeObject(_devices, jsonSerializerSettings);
                await _fileProvider.WriteAllTextAsync(jsonFilename, jsonContent);
            }
            catch (Exception e)
            {
                _trace.Error(e.Message, e);
                throw new Exceptions.RapidDiscoveryOrchestratorException(Language.RapidDiscoveryOrchestrator_Import_FileInvalidMessage, e);
            }
        }

        /// <summary>
        /// Returns null for an unknown id. The lock keeps the read from running while AddDevice or
        /// RemoveDevices is part way through re-indexing.
        /// </summary>
        public RapidDiscoveryDevice GetDevice(string deviceId)
        {
            lock (_lock)
            {
                _devicesById.TryGetValue(deviceId, out var device);
                return device;
            }
        }

        public int GetDevicesCount()
        {
            return _devices.Count;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so later adds and removals show through to a
        /// caller still holding it.
        /// </summary>
        public IEnumerable<RapidDiscoveryDevice> GetDevices()
        {
            return _devices;
        }

        /// <summary>
        /// With a filter that has conditions, builds the predicate once and returns a lazy Where
        /// over the live list, so the predicate runs only as the caller enumerates. A null filter
        /// or one with no conditions returns the whole list. Failures while building the predicate
        /// are logged and wrapped with the filter error message.
        /// </summary>
        public IEnumerable<RapidDiscoveryDevice> GetDevices(RapidDiscoveryFilter filter)
        {
            try
            {
                if (filter != null && filter.Conditions.Any())
                {
                    var lambda = _lambdaBuilder.BuildCompositeComparisionLambda<RapidDiscoveryDevice>(filter);
                    return _devices.Where(x => lambda(x));
                }

                return _devices;
            }
            catch (Exception e)
            {
                _trace.Log(LogLevel.Error, e.Message, e);
                throw new Exceptions.RapidDiscoveryOrchestratorException(Language.RapidDiscoveryOrchestrator_FilterError, e);
            }
        }
        /// <summary>
        /// Reads a device list from a JSON file and returns it with SSL status filled in; nothing
        /// is stored. A file in the older layout is detected and its inventory converted as below.
        /// Failures are logged and rethrown wrapped, with the exception's message inserted into the
        /// import error text.
        /// </summary>
        public async Task<List<RapidDiscoveryDevice>> ImportDevices(string jsonFilename, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                var handler = new StepProgressHandler(progress, 2, _trace);
                handler.NextStep("Parsing input file");
                var jsonContent = await _fileProvider.ReadAllTextAsync(jsonFilename);
                // Deserialization runs on the thread pool; the token only stops it from starting,
                // not once it is running.
                var importedDevices = await Task.Run(() => JsonConvert.DeserializeObject<List<RapidDiscoveryDevice>>(jsonContent), cancellationToken);

                // Analyze the contents of the file to determine the version

                if (importedDevices?.All(device => device.InventoryDataCollections.Count == 0) == true)
                {
                    var legacyRapidDiscoveryDevices = await Task.Run(() => JsonConvert.DeserializeObject<List<Common.Legacy.RapidDiscoveryDevice>>(jsonContent) ?? new List<Common.Legacy.RapidDiscoveryDevice>(), cancellationToken);
                    // old json - need to be converted
                    foreach (var legacyImportedDevice in legacyRapidDiscoveryDevices.Where(device => device.InventoryData != null))
                    {
                        var importedDevice = importedDevices.Find(device =>
                        {
                            if (!string.IsNullOrEmpty(device?.IpAddress) && !string.IsNullOrWhiteSpace(legacyImportedDevice.IpAddress))
                            {
                                return device.IpAddress.Equals(legacyImportedDevice.IpAddress);
                            }
                            return device?.HostName?.Equals(legacyImportedDevice.HostName) == true;
                        });
                        // Only WMI and SSH sources are converted, into their typed inventory
                        // models under the legacy source name and status; entries from any other
                        // source get no inventory.
                        switch (legacyImportedDevice.Source)
                        {
                            case WmiConst:
                                importedDevice.AddOrReplaceInventoryDataCollection(legacyImportedDevice.Source, legacyImportedDevice.Status.Status, legacyImportedDevice.InventoryData.ToObject<AssetType.Wmi.DataModel.WmiInformation>());
                                break;
                            case SshConst:
                                importedDevice.AddOrReplaceInventoryDataCollection(legacyImportedDevice.Source, legacyImportedDevice.Status.Status, legacyImportedDevice.InventoryData.ToObject<AssetType.Ssh.DataModel.SshInformation>());
                                break;
                        }
                    }
                }

                handler.NextStep("Verifying SSL Certificate Status");
                importedDevices = (await GetSslCertificateStatus(importedDevices, cancellationToken)).ToList();

                handler.Complete();
                return importedDevices;
            }
            catch (Exception e)
            {
                _trace.Error(e.Message, e);
                throw new Exceptions.RapidDiscoveryOrchestratorException(string.Format(Language.RapidDiscoveryOrchestrator_Import_FileInvalidMessage, e.Message), e);
            }
        }

        /// <summary>
        /// Removes each known device from the list and from each index for which its current Id,
        /// hostname or IP is non-blank; unknown ids are skipped. The lock is taken once per id, so
        /// other threads can run between removals.
        /// </summary>
        public void RemoveDevices(IEnumerable<string> deviceIds)
        {
            foreach (var id in deviceIds)
            {
                lock (_lock)
                {
                    var device = GetDevice(id);
                    if (device == null)
                    {
                        continue;
                    }
                    _trace.Debug($"Removing Device {device.Id} Ip: {device.IpAddress} Hostname: {device.HostName}");
                    if (!string.IsNullOrWhiteSpace(device.Id))
                    {
                        _devicesById.TryRemove(device.Id, out _);
                    }
                    if (!string.IsNullOrWhiteSpace(device.HostName))
                    {
                        _devicesByHostname.TryRemove(device.HostName, out _);
                    }
                    if (!string.IsNullOrWhiteSpace(device.IpAddress))
                    {
                        _devicesByIpAddress.TryRemove(device.IpAddress, out _);
                    }
                    _devices.Remove(device);
                }
            }
        }

        /// <summary>
        /// Connects to the directory only to read the organizational units that the connection
        /// reports in its Information token; no computer query is made. It returns null when that
        /// token converts to nothing. Authentication failures become the orchestrator's
        /// authentication exception. An Information value that is not a JToken fails the cast and
        /// is logged and rethrown with other errors.
        /// </summary>
        public async Task<IEnumerable<string>> GetActiveDirectoryOrganizationalUnits(ActiveDirectoryScanOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                var handler = new StepProgressHandler(progress, 3, _trace);
                var config = new AdConstants.ActiveDirectoryConfiguration
                {
                    DnsServers = options.DnsServers,
                    AdPath = options.AdPath,
                    Username = options.Username,
                    Password = options.Password,
                };

                var target = await _session.MakeAssetConnectionAsync(config, handler.NextStepProgress(), cancellationToken);
                var information = (JToken)target.Information;
                var adInformation = information.ToObject<AdInformation>();
                return adInformation?.OrganizationalUnits;
            }
            catch (AdExceptions.ActiveDirectoryAuthenticationFailedException adAuthenticationFailedException)
            {
                throw new Exceptions.RapidDiscoveryOrchestratorAuthenticationException(adAuthenticationFailedException.Message,  adAuthenticationFailedException.InnerException);
            }
            catch (Exception adFailedException)
            {
                _trace.Error(adFailedException.Message, adFailedException);
                throw;
            }
        }

        private (bool added, RapidDiscoveryDevice device) AddDevice(RapidDiscoveryDevice device)
        {
            lock (_lock)
            {
                if (device == null)
                {
                    return (false, device: null);
                }
                var added = true;

                //in case already exists - merge
                if ((!string.IsNullOrWhiteSpace(device.IpAddress) && _devicesByIpAddress.TryGetValue(device.IpAddress, out var target)) ||
                    (!string.IsNullOrWhiteSpace(device.HostName) && _devicesByHostname.TryGetValue(device.HostName, out target)))
                {
                    // The target leaves the list and every index before merging, so it is
                    // re-indexed under any Id, IP or hostname the merge changes and is not listed
                    // twice.
                    RemoveDevices(new List<string>() { target.Id });
                    target.Merge(device);
                    _trace.Debug($"Merging Device { device.Id } Ip: { device.IpAddress } Hostname: { device.HostName } into { target.Id }");
                    device = target;
                    added = false;
                }


                _trace.Debug($"Adding Device { device.Id } Ip: { device.IpAddress } Hostname: {device.HostName}");
                // Index writes overwrite any entry already under the same key, so the device added
                // last owns that key.
                _devices.Add(device);
                if (!string.IsNullOrWhiteSpace(device.Id))
                {
                    _devicesById[device.Id] = device;
                }
                if (!string.IsNullOrWhiteSpace(device.IpAddress))
                {
                    _devicesByIpAddress[device.IpAddress] = device;
                }
                if (!string.IsNullOrWhiteSpace(device.HostName))
                {
                    _devicesByHostname[device.HostName] = device;
                }

                return (added, device);
            }
        }
        /// <summary>
        /// First probes every Linux- or VCenter-category device for a vSphere endpoint in parallel,
        /// which may reclassify it. It then stores all devices one by one through AddDevice. It
        /// returns the number that became new entries; merged ones are not counted. Cancellation is
        /// checked before each add, so a cancel partway through leaves the earlier devices stored.
        /// </summary>
        private async Task<int> AddDevices(IEnumerable<RapidDiscoveryDevice> devices, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var addedCount = 0;
            // An array argument is used as is; any other sequence is enumerated once into an
            // array.
            var newDevices = devices as RapidDiscoveryDevice[] ?? devices.ToArray();
            var stepProgress = new StepProgressHandler(progress, newDevices.Length, _trace);
            // VCenterOther devices are not probed here; only the Linux and VCenter categories are.
            var linuxDevices = newDevices.Where(x => x.OperatingSystemCategory == Language.RapidDiscoveryOrchestrator_Linux || x.OperatingSystemCategory == Language.RapidDiscoveryOrchestrator_VCenter);
            var vCenterScanTasks = new List<Task>();
            foreach (var linuxDevice in linuxDevices)
            {
                vCenterScanTasks.Add(Task.Run(async () =>
                {
                    await VCenterScan(linuxDevice, stepProgress.NextStepProgress(), cancellationToken);
                }, cancellationToken));
            }
            // Task.WaitAll blocks, so it runs on a pool thread. Passing the token lets the wait
            // end with OperationCanceledException when a cancel arrives while probes are still
            // running.
            await Task.Run(() =>
            {
                Task.WaitAll(vCenterScanTasks.ToArray(), cancellationToken);
            }, cancellationToken);

            foreach (var device in newDevices)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (AddDevice(device).added)
                {
                    addedCount++;
                }
            }
            stepProgress.Complete();
            return addedCount;
        }

        /// <summary>
        /// Tries a vSphere connection with the "networkScan" gather type and certificate errors
        /// ignored. When the query yields a host operating system short name, the device's category
        /// and name are replaced from it. The connection uses the caller's token, and the query
        /// only its own 30-second token. Any failure is logged at debug level and leaves the device
        /// as it was; the inner progress is always completed.
        /// </summary>
        private async Task VCenterScan(RapidDiscoveryDevice linuxDevice, IProgress<IProgressDetails> stepProgress, CancellationToken cancellationToken)
        {
            var innerStepHandler = new StepProgressHandler(stepProgress, 2, _trace);
            var config = new AssetType.vSphere.Config.VSphereConfig
            {
                GatherType = "networkScan",
                ServerAddress = linuxDevice.IpAddress ?? linuxDevice.HostName,
                IgnoreServerCertificateErrors = true,
            };
            
            using (var failFastCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                try
                {
                    var target = await _session.MakeAssetConnectionAsync(config, innerStepHandler.NextStepProgress(), cancellationToken);
                    var result = await target.QueryAsync<AssetType.vSphere.Config.VCenterInformation>(new object(), innerStepHandler.NextStepProgress(), failFastCancellationTokenSource.Token);
                    var vCenterInformationModel = new Profiles.vCenter.VCenterInformationModel(result);
                    var hostSystemOperatingSystemShortName = vCenterInformationModel.TryGetVSphereTargetOperatingSystemShortName();
                    if (hostSystemOperatingSystemShortName != null)
                    {
                        linuxDevice.OperatingSystemCategory = Profiles.OperatingSystemCategoryModel.GetOperatingSystemCategory(hostSystemOperatingSystemShortName);
                        linuxDevice.OperatingSystemName = hostSystemOperatingSystemShortName;
                    }
                }
                catch (Exception exception)
                {
                    // If the VSphere Connect fails it is safe to assume this is not a vCenter host
                    Trace.Debug($"Linux machine at '{linuxDevice.IpAddress}' did not host a vSphere target", exception);
                }
                finally
                {
                    innerStepHandler.Complete();
                }
            }
        }

        private async Task<bool> VerifyDeviceSslCertificate(RapidDiscoveryDevice device, CancellationToken cancellationToken)
        {
            var address = device.IpAddress ?? device.HostName;
            using (var timeoutCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            using (var failFastCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellationTokenSource.Token))
            {
                try
                {
                    var validationUrl = new System.Uri(string.Format(VCenterSslVerificationUrl, address));
                    var result = await _sslVerificationService.Verify(validationUrl, failFastCancellationTokenSource.Token);
                    if (result.HttpStatusCode != HttpStatusCode.NotFound && result.SslPolicyErrors != null)
                    {
                        device.SslCertificateStatus = result.SslPolicyErrors == SslPolicyErrors.None ? SslCertificateStatusValid : SslCertificateStatusInvalid;
                        return true;
                    }
                    _trace.Debug($"Device at '{address}' SSL verification returned null policy errors (unreachable)");
                }
                catch (Exception e)
                {
                    _trace.Debug($"SSL verification failed for device '{address}'", e);
                }
            }

            return false;
        }

        /// <summary>
        /// Runs one scan type over the given devices. It marks them queued, starts
        /// _concurrencyLevel workers that drain a shared queue, waits for all of them and records
        /// telemetry. In finally it cancels any devices still waiting. Workers update the counters
        /// of the returned result under _lock.
        /// </summary>
        private async Task<RapidDiscoveryScanResult> ExecuteDeviceScansAsync(DeviceScanType scanType, RapidDiscoveryDevice[] devices,
            Guid[] credentialGroups, Action<RapidDiscoveryDevice> onUpdate, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrEmpty(devices, nameof(devices));
            Enforce.NotNullOrEmpty(credentialGroups, nameof(credentialGroups));

            // Any scan type other than SSH or WMI gets the vCenter label; the label becomes each
            // device's Source and is formatted into its status texts.
            var sourceText =
                scanType == DeviceScanType.SSH ? SshConst :
                scanType == DeviceScanType.WMI ? WmiConst : VCenterConst;

            Trace.Debug($"Starting {scanType} Scan.");
            var scanResult = new RapidDiscoveryScanResult { SuccessResults = 0, FailedResults = 0, };
            cancellationToken.ThrowIfCancellationRequested();
            var devicesConcurrent = BuildDevicesConcurrentCollection(devices, sourceText, onUpdate);
            // Step budget: two NextStep calls per device in the per-protocol scan methods, one per
            // worker as it finishes, plus one. Example: 4 devices and 10 workers give 4*2 + 10 + 1
            // = 19 steps.
            var progressHandler = new StepProgressHandler(progress, devicesConcurrent.Count * 2 + _concurrencyLevel + 1, _trace);

            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A null credential result becomes an empty array. The per-protocol scans pass it
                // to Enforce.NotNullOrEmpty, and a throw there is handled by the worker's catch.
                var credentials = (await GetCredentials(credentialGroups))?.ToArray() ?? Array.Empty<RemoteCredential>();
                var tasks = StartDevicesConcurrentProcessing(scanType, onUpdate, scanResult, devicesConcurrent, progressHandler, credentials, cancellationToken);

                // Each worker task ends with its own outcome; WhenAll rethrows a fault or
                // cancellation here only after every worker has stopped, and the finally block
                // still runs.
                await Task.WhenAll(tasks);

                // The SSH event is recorded when any scanned device's SSH inventory has a non-null
                // KubernetesInformation; the vCenter event is recorded only when at least one
                // device counted as a success.
                if (scanType == DeviceScanType.SSH && devices.Select(device => { return device.InventoryDataCollections.ContainsKey(SshConst) ? device.InventoryDataCollections[SshConst].Information : null; }).OfType<AssetType.Ssh.DataModel.SshInformation>().Any(information => information.KubernetesInformation != null))
                {
                    _session.Telemetry.AddEvent("GenericCollectionStats", "A Rapid discovery SSH kubernetes scan has completed successfully.");
                }
                if (scanType == DeviceScanType.vCenter && scanResult.SuccessResults > 0)
                {
                    _session.Telemetry.AddEvent("GenericCollectionStats", "A Rapid discovery vCenter scan has completed successfully.");
                }
            }
            finally
            {
                // Runs on success, failure or cancellation. The queue was completed before the
                // workers started, so draining it returns only the devices no worker took, and a
                // cancelled scan still reports each of them.
                progressHandler.Complete();
                ProcessDevicesStatusFromResult(onUpdate, scanResult, devicesConcurrent);
            }

            return scanResult;
        }

        /// <summary>
        /// Consumes whatever is left in the completed queue. Any device whose status still has the
        /// Intermediate flag bit set is switched to Cancelled, reported and counted as failed.
        /// Devices a worker already took are not in the queue and are not touched here.
        /// </summary>
        private static void ProcessDevicesStatusFromResult(Action<RapidDiscoveryDevice> onUpdate, RapidDiscoveryScanResult scanResult, BlockingCollection<RapidDiscoveryDevice> devicesConcurrent)
        {
            foreach (var device in devicesConcurrent.GetConsumingEnumerable())
            {
                if ((device.Status.Status & RapidDiscoveryScanStatus.Intermediate) != 0)
                {
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                    onUpdate.Invoke(device);
                    scanResult.FailedResults++;
                }
            }
        }

        /// <summary>
        /// Starts _concurrencyLevel tasks that all consume the same BlockingCollection, so each
        /// device is taken by exactly one worker, and a worker exits once the queue is empty.
        /// Example: 3 devices and 10 workers leave 7 workers with nothing to take, and they exit at
        /// once.
        /// </summary>
        private Task[] StartDevicesConcurrentProcessing(DeviceScanType scanType, Action<RapidDiscoveryDevice> onUpdate, RapidDiscoveryScanResult scanResult, BlockingCollection<RapidDiscoveryDevice> devicesConcurrent, StepProgressHandler progressHandler,
            RemoteCredential[] credentials, CancellationToken cancellationToken)
        {
            var tasks = new Task[_concurrencyLevel];
            for (var i = 0; i < _concurrencyLevel; i++)
            {
                // ContinueWith advances progress once after the worker ends, however it ends, and
                // returns the worker task itself. Unwrap then yields a task with that worker's
                // outcome, so faults and cancellation still reach Task.WhenAll.
                // CancellationToken.None keeps the continuation from being skipped on cancel.
                tasks[i] = Task.Run(async () =>
                {
                    // With the token, the enumeration throws OperationCanceledException on cancel,
                    // which ends the worker between devices; the catch below lets that exception
                    // pass.
                    foreach (var device in devicesConcurrent.GetConsumingEnumerable(cancellationToken))
                    {
                        uint hostSuccessCount = 0;
                        uint vmSuccessCount = 0;
                        bool deviceResult = false;
                        try
                        {
                            switch (scanType)
                            {
                                case DeviceScanType.SSH:
                                    deviceResult = await ExecuteDeviceSshScanAsync(device, credentials, onUpdate, progressHandler, cancellationToken);
                                    break;
                                case DeviceScanType.WMI:
                                    deviceResult = await ExecuteDeviceWmiScanAsync(device, credentials, onUpdate, progressHandler, cancellationToken);
                                    break;
                                case DeviceScanType.vCenter:
                                    (hostSuccessCount, vmSuccessCount) = await ExecuteDeviceVCenterScanAsync(device, credentials, onUpdate, progressHandler, cancellationToken);
                                    // A vCenter device counts as a success only if it yielded at
                                    // least one host or virtual machine; those counts are then
                                    // added to the scan totals.
                                    if (hostSuccessCount + vmSuccessCount > 0)
                                    {
                                        deviceResult = true;
                                    }
                                    break;
                                default:
                                    throw new ArgumentException($"scan type '{scanType}' is not supported");
                            }
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException))
                        {
                            // A device whose scan throws (no credentials given, for one) is failed and
                            // shown so, instead of staying queued.
                            _trace.Error(ex.Message, ex);
                            device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, ex.Message);
                            onUpdate.Invoke(device);
                        }

                        // All workers share these counters, and the lock keeps the increments from
                        // being lost. A device whose scan threw anything other than a cancellation
                        // is counted as failed here, because deviceResult stayed false.
                        lock (_lock)
                        {
                            if (deviceResult)
                            {
                                scanResult.SuccessResults++;
                                scanResult.HostSuccessCount += hostSuccessCount;
                                scanResult.VirtualMachineSuccessCount += vmSuccessCount;
                            }
                            else
                            {
                                scanResult.FailedResults++;
                            }
                        }
                    }
                }, cancellationToken).ContinueWith(task => { progressHandler.NextStepProgress(); return task; }, CancellationToken.None).Unwrap();
            }

            return tasks;
        }

        /// <summary>
        /// Tries each SSH-protocol credential in order until one connects, then gathers inventory.
        /// Credentials with elevation "none" are moved to the end, keeping their order. Example: [A
        /// sudo, B none, C su] is tried as A, C, B. An authentication failure (null) moves on to
        /// the next credential; any thrown connection failure stops at once and returns false.
        /// </summary>
        private async Task<bool> ExecuteDeviceSshScanAsync(RapidDiscoveryDevice device, RemoteCredential[] remoteCredentials,
            Action<RapidDiscoveryDevice> onUpdate, IStepProgressHandler progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNullOrEmpty(remoteCredentials, nameof(remoteCredentials));

            // unelevated credentials causes an Access Denied login attempt which may lock out the account  
            IAssetAdaptor asset = null;
            progress.NextStep();
            List<RemoteCredential> sshRemoteCredentials = remoteCredentials.Where(credentialItem => credentialItem.CommunicationProtocol == SshConst).ToList();
            List<RemoteCredential> unelevatedRemoteCredentials = sshRemoteCredentials.Where(credential => credential.SshElevationMethod == "none").ToList();
            foreach (RemoteCredential unelevatedRemoteCredential in unelevatedRemoteCredentials)
            {
                sshRemoteCredentials.Remove(unelevatedRemoteCredential);
            }
            foreach (RemoteCredential unelevatedRemoteCredential in unelevatedRemoteCredentials)
            {
                sshRemoteCredentials.Add(unelevatedRemoteCredential);
            }
            foreach (var remoteCredential in sshRemoteCredentials)
            {
                try
                {
                    asset = await ConnectToSsh(device, remoteCredential, onUpdate, cancellationToken);
                }
                catch (Exception e)
                {
                    Trace.Warn($"Failed to connect to {device.IpAddress} on {nameof(Ssh)}.", e);
                    return false;
                }

                if (asset != null)
                {
                    break;
                }
            }

            // When no credential connected, asset is null, and GatherSshTarget returns false
            // without changing the status left by the last attempt.
            progress.NextStep();
            return await GatherSshTarget(asset, device, onUpdate, cancellationToken);
        }

        /// <summary>
        /// Queries the connected target, rewrites the device from the returned data and stores it
        /// again. A null asset returns false with no update. Cancellation and other failures are
        /// reported on the device and return false instead of propagating, so a cancel ends the
        /// worker only at its next take from the queue.
        /// </summary>
        private async Task<bool> GatherSshTarget(IAssetAdaptor asset, RapidDiscoveryDevice device, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            try
            {
                if (asset != null)
                {
                    _trace.Debug($"Gathering SSH device {device.IpAddress}.");

                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Gathering, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Gathering), device.Source));
                    onUpdate.Invoke(device);

                    var data = await asset.QueryAsync<AssetType.Ssh.DataModel.SshInformation>(progress: null, cancellationToken: cancellationToken);

                    // The device is removed while its fields still hold the values it was indexed
                    // under, so the old index keys are the ones cleared before the hostname can
                    // change.
                    RemoveDevices(new[] { device.Id });

                    _trace.Debug($"Gathered SSH device {device.IpAddress}. Translating...");
                    // An existing hostname is kept; the gathered one only fills a blank.
                    device.HostName = string.IsNullOrWhiteSpace(device.HostName) ? data.HostName : device.HostName;
                    device.Domain = data.DomainName;
                    device.OperatingSystemName = data.DistroName;
                    device.OperatingSystemCategory = data.OperatingSystem;
                    device.SerialNumber = data.SerialNumber;
                    device.Uuid = data.Uuid;
                    device.Vendor = data.Manufacturer;
                    device.Model = data.ProductName;
                    device.IsVirtualMachine = data.IsVirtual;
                    device.CpuInformation = ObjectMapper.Mapper.Map<AssetType.Ssh.DataModel.SshCpuInfo, RapidDiscoveryCpuInformation>(data.CpuInfo);
                    device.MemoryInformation = ObjectMapper.Mapper.Map<AssetType.Ssh.DataModel.SshMemoryInfo, RapidDiscoveryMemoryInformation>(data.MemoryInfo);
                    SetDeviceScanStatusFromOsName(device);
                    device.ScanTimeStamp = DateTime.UtcNow;

                    (bool wasAdded, RapidDiscoveryDevice deviceItem) = AddDevice(device);
                    // Inventory goes onto whichever instance is now stored, which is the merged
                    // target when the device was not added as new.
                    deviceItem.AddOrReplaceInventoryDataCollection(device.Source, device.Status.Status, data);
                    // On a merge the stored target is reported first, and then the scanned
                    // instance is reported again with its status set to None.
                    if (wasAdded)
                    {
                        onUpdate.Invoke(device);
                    }
                    else
                    {
                        onUpdate.Invoke(deviceItem);
                        // Reset the status temporarily, it will be updated again in the pipeline
                        device.Status.Status = RapidDiscoveryScanStatus.None;
                        onUpdate.Invoke(device);
                    }
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate.Invoke(device);
            }
            catch (Exception e)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, e.Message);
                onUpdate.Invoke(device);
                _trace.Error(e.Message, e);
            }

            return false;
        }

        /// <summary>
        /// Builds an SSH configuration from the credential's first entry. An authentication failure
        /// marks the device Unauthorized in the Linux category and returns null. Cancellation,
        /// connection and other errors set a matching status, report it and rethrow. On success the
        /// category and name become Linux, the credential id is recorded and the connection
        /// information is stored as inventory.
        /// </summary>
        private async Task<IAssetAdaptor> ConnectToSsh(RapidDiscoveryDevice device, RemoteCredential remoteCredential, Action<RapidDiscoveryDevice> onUpdate,
            CancellationToken cancellationToken)
        {
            var sshCredential = remoteCredential.Credentials[0];

            // NOTE: This could put us over the account failed to login threshold, and lock the asset out resulting in harm to the user
            var config = new AssetType.Ssh.Configuration.SshConfig
            {
                Host = device.IpAddress,
                SshUsername = sshCredential.UserName,
                SshPassword = await sshCredential.GetPassword()
            };
            config.ElevationMethod = remoteCredential.SshElevationMethod;
            if (remoteCredential.SshElevationMethod == "su") {
                // The "su" method reads Credentials[1], so such a credential must hold a second
                // entry for the su account.
                config.SuUsername = remoteCredential.Credentials[1].UserName;
                config.SuPassword = await remoteCredential.Credentials[1].GetPassword();
            }

            _trace.Debug($"Connecting to SSH device {device.IpAddress} with User {config.SshUsername} with elevation method {config.ElevationMethod}...");
            try
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connecting,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connecting), device.Source));
                onUpdate.Invoke(device);
                var target = await _session.MakeAssetConnectionAsync(config, cancellationToken: cancellationToken);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connected,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connected), device.Source));
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Linux; // this will be redundant under most circumstances but is important if its a vCenter box
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_Linux;    // somethign else will overwrite this with the distro name for most cases
                device.CredentialId = sshCredential.VaultSecretId;
                onUpdate.Invoke(device);
                // The connection information is stored under the scan's source before any
                // gathering, so it stays on the device even if the later query fails.
                device.AddOrReplaceInventoryDataCollection(device.Source, device.Status.Status, target.Information);
                _trace.Info($"Connected to SSH device {device.IpAddress}.");
                return target;
            }
            catch (SshAuthenticationException e)
            {
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Linux;
                device.OperatingSystemName = string.Format(Language.RapidDiscoveryOrchestrator_OsDetected, Language.RapidDiscoveryOrchestrator_Linux);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Unauthorized,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Unauthorized), device.Source));
                onUpdate.Invoke(device);
                _trace.Info($"Failed Authenticate to SSH device {device.IpAddress} with user {config.SshUsername}.", e);
                return null;
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate.Invoke(device);
                throw;
            }
            catch (SshConnectionException e)
            {
                // InvalidTarget means the device answered but not as an SSH server, so it is
                // recategorized OtherOs with InvalidProtocol status. Timeouts become Timeout and
                // other connection errors ConnectionError. In every case the exception is
                // rethrown, which ends the credential loop.
                if (e.Error == SshConnectionError.InvalidTarget)
                {
                    device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_OtherOs;
                    device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_OtherOs;
                    device.CredentialId = sshCredential.VaultSecretId;
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.InvalidProtocol, e.Message);
                    onUpdate.Invoke(device);
                }
                else
                {
                    device.Status = e.Error == SshConnectionError.TimeOut
                       ? new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Timeout, e.Message)
                       : new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, e.Message);
                }
                onUpdate.Invoke(device);

                _trace.Error($"Failed Connection to SSH device {device.IpAddress}.", e);
                throw;
            }
            catch (Exception e)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, e.Message);
                onUpdate.Invoke(device);
                _trace.Error($"Failed Connection to SSH device {device.IpAddress}.", e);
                throw;
            }
        }

        /// <summary>
        /// Same credential loop as SSH but without reordering. WMI-protocol credentials are tried
        /// in order, each using its first entry. An authentication failure (null) moves on, and any
        /// throw returns false.
        /// </summary>
        private async Task<bool> ExecuteDeviceWmiScanAsync(RapidDiscoveryDevice device, RemoteCredential[] remoteCredentials, Action<RapidDiscoveryDevice> onUpdate, IStepProgressHandler progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNullOrEmpty(remoteCredentials, nameof(remoteCredentials));

            IAssetAdaptor asset = null;
            progress.NextStep();
            List<RemoteCredential> wmiRemoteCredentials = remoteCredentials.Where(credentialItem => credentialItem.CommunicationProtocol == WmiConst).ToList();
            foreach (var remoteCredential in wmiRemoteCredentials)
            {
                try
                {
                    asset = await ConnectToWmi(device, remoteCredential.Credentials.First(), onUpdate, cancellationToken);
                }
                catch (Exception e)
                {
                    Trace.Warn($"Failed to connect to {device.IpAddress} on {nameof(AssetType.Wmi)}.", e);
                    return false;
                }
                if (asset != null)
                {
                    break;
                }
            }

            progress.NextStep();
            return await GatherWmiTarget(asset, device, onUpdate, cancellationToken);
        }

        /// <summary>
        /// The vCenter form of the credential loop: a thrown connection failure returns (0, 0), and
        /// after a connection GatherVCenterTarget supplies the host and virtual machine counts.
        /// </summary>
        private async Task<(uint HostSuccessCount, uint VmSuccessCount)> ExecuteDeviceVCenterScanAsync(
            RapidDiscoveryDevice device, RemoteCredential[] remoteCredentials, Action<RapidDiscoveryDevice> onUpdate,
            IStepProgressHandler progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNullOrEmpty(remoteCredentials, nameof(remoteCredentials));

            IAssetAdaptor asset = null;
            progress.NextStep();
            List<RemoteCredential> vSphereRemoteCredentials = remoteCredentials.Where(credentialItem => credentialItem.CommunicationProtocol == VCenterConst).ToList();
            foreach (var remoteCredential in vSphereRemoteCredentials)
            {
                try
                {
                    asset = await ConnectToVCenter(device, remoteCredential.Credentials.First(), onUpdate, cancellationToken);
                }
                catch (Exception e)
                {
                    Trace.Info($"Failed to connect to vSphere target.", e);
                    return (0, 0);
                }
                if (asset != null)
                {
                    break;
                }
            }

            progress.NextStep();
            return await GatherVCenterTarget(asset, device, onUpdate, cancellationToken);
        }

        /// <summary>
        /// Gathers WMI inventory and re-keys the device like GatherSshTarget. Here the hostname and
        /// domain are always replaced from the computer-system data, DNS host name first and then
        /// Name, and the category is always set to Windows.
        /// </summary>
        private async Task<bool> GatherWmiTarget(IAssetAdaptor asset, RapidDiscoveryDevice device, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            try
            {
                if (asset != null)
                {
                    Trace.Debug($"Gathering WMI device {device.IpAddress}...");
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Gathering,
                        string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Gathering), device.Source));
                    onUpdate.Invoke(device);
                    var data = await asset.QueryAsync<AssetType.Wmi.DataModel.WmiInformation>(progress: null, cancellationToken: cancellationToken);

                    RemoveDevices(new[] { device.Id });

                    Trace.Debug($"Transforming WMI device {device.IpAddress}...");
                    device.HostName = data.ComputerSystem?.DNSHostName ?? data.ComputerSystem?.Name;
                    device.Domain = data.ComputerSystem?.Domain;
                    device.SerialNumber = data.SerialNumber;
                    device.Uuid = data.ComputerSystemProduct?.UUID;
                    device.Vendor = data.ComputerSystem?.Manufacturer;
                    device.Model = data.ComputerSystemProduct?.Name;
                    device.OperatingSystemName = data.OperatingSystem?.Caption;
                    device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Windows;
                    device.CpuInformation = GetCpuInformation(data);
                    device.MemoryInformation = GetMemoryInformation(data);
                    device.IsVirtualMachine = data.IsVirtualMachine;
                    SetDeviceScanStatusFromOsName(device);
                    device.ScanTimeStamp = DateTime.UtcNow;


                    (bool wasAdded, RapidDiscoveryDevice deviceItem) = AddDevice(device);
                    deviceItem.AddOrReplaceInventoryDataCollection(device.Source, device.Status.Status, data);
                    if (wasAdded)
                    {
                        onUpdate.Invoke(device);
                    }
                    else
                    {
                        onUpdate.Invoke(deviceItem);
                        // Reset the status temporarily, it will be updated again in the pipeline
                        _trace.Debug($"Setting Status to None on device {device.Id}");
                        device.Status.Status = RapidDiscoveryScanStatus.None;
                        onUpdate.Invoke(device);
                    }

                    Trace.Debug($"Successful collection on device {device.IpAddress}...");
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate.Invoke(device);
            }
            catch (Exception e)
            {
                Trace.Error($"Failed Gathering on device {device.IpAddress}", e);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, e.Message);
                onUpdate.Invoke(device);
                _trace.Error(e.Message, e);
            }

            return false;
        }

        /// <summary>
        /// Queries the vSphere target and labels the device VCenter with its full OS name. It
        /// counts the reported hosts and virtual machines and fills identity fields from the
        /// appliance VM or the first host. It then stores the device and adds one device per
        /// discovered target. A null adaptor returns (0, 0); failures set Cancelled or
        /// ProtocolError and are not rethrown.
        /// </summary>
        private async Task<(uint HostSuccessCount, uint VmSuccessCount)> GatherVCenterTarget(IAssetAdaptor assetAdaptor, RapidDiscoveryDevice device, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            uint hostSuccessCount = 0;
            uint vmSuccessCount = 0;

            if (assetAdaptor is null)
                return (hostSuccessCount, vmSuccessCount);

            try
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Gathering,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Gathering), device.Source));
                onUpdate.Invoke(device);

                var vCenterInformation = await assetAdaptor.QueryAsync<AssetType.vSphere.Config.VCenterInformation>(new object(), progress: null, cancellationToken: cancellationToken);

                RemoveDevices(new[] { device.Id });

                var vCenterInformationModel = new Profiles.vCenter.VCenterInformationModel(vCenterInformation);
                device.OperatingSystemName = vCenterInformationModel.GetVSphereTargetOperatingSystemFullName();
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_VCenter; // this will be redundant under most circumstances but is important if its not structurd like the rest of the vcenters
                device.IsOperatingSystemInferred = false;

                // A missing host or VM list counts as 0. Example: 3 hosts and 40 VMs return (3,
                // 40), which the worker adds to the scan totals.
                hostSuccessCount = (uint)(vCenterInformation.HostSystems?.Count ?? 0);
                vmSuccessCount = (uint)(vCenterInformation.VirtualMachines?.Count ?? 0);

                // When an appliance VM is found, its hostname and a fixed vendor string are used,
                // it is marked virtual and the other hardware fields are cleared. Otherwise the
                // hostname and serial number come from the first host system.
                var vCenterApplianceVm = vCenterInformationModel.TryGetVCenterApplianceVirtualMachine();

                if (vCenterApplianceVm == null)
                {
                    // The case where the vCenter appliance is not located on the HostSystem (and instead at the vSphere datacenter level)
                    var appliance = vCenterInformation.HostSystems?.FirstOrDefault();
                    device.HostName = appliance?.NetworkHostname;
                    device.SerialNumber = appliance?.SerialNumber;
                }
                else
                {
                    device.HostName = vCenterApplianceVm.Hostname;
                    device.SerialNumber = null;// "" incomplete data
                    device.Uuid = null; // incomplete data 
                    device.Vendor = "EvteTo, Inc.";
                    device.Model = null;// incomplete data
                    device.IsVirtualMachine = true;
                    device.CpuInformation = new RapidDiscoveryCpuInformation
                    {
                        Sockets = null,
                        CpuCores = null,
                        CpuMhz = null,
                        ModelName = null, // incomplete data
                        Vendor = null // incomplete data
                    };
                    device.MemoryInformation = new RapidDiscoveryMemoryInformation()
                    {
                        TotalMemory = null
                    };
                }

                SetDeviceScanStatusFromOsName(device);
                device.ScanTimeStamp = DateTime.UtcNow;

                (var wasAdded, RapidDiscoveryDevice deviceItem) = AddDevice(device);
                deviceItem.AddOrReplaceInventoryDataCollection(device.Source, device.Status.Status, vCenterInformation);
                if (wasAdded)
                {
                    onUpdate.Invoke(device);
                }
                else
                {
                    onUpdate.Invoke(deviceItem);
                    // Reset the status temporarily, it will be updated again in the pipeline
                    device.Status.Status = RapidDiscoveryScanStatus.None;
                    onUpdate.Invoke(device);
                }

                // Create additional devices for each discovered target
                foreach (RapidDiscoveryDevice newDevice in vCenterInformationModel.GenerateRapidDiscoveryDevices(device, true))
                {
                    // Each generated device goes through AddDevice, so one sharing an IP or
                    // hostname with a stored entry is merged into it; none of these are reported
                    // through onUpdate.
                    AddDevice(newDevice);
                }
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate.Invoke(device);
            }
            catch (Exception e)
            {
                Trace.Error($"Failed gathering on device", e);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, e.Message);
                onUpdate.Invoke(device);
                _trace.Error(e.Message, e);
            }

            return (hostSuccessCount, vmSuccessCount);
        }

        /// <summary>
        /// A blank operating system name is treated as incomplete data and gives PartialSuccess;
        /// otherwise the status is Success, with the device's Source formatted into the text.
        /// </summary>
        private static void SetDeviceScanStatusFromOsName(RapidDiscoveryDevice device)
        {
            if (string.IsNullOrWhiteSpace(device.OperatingSystemName))
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.PartialSuccess,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.PartialSuccess), device.Source));
            }
            else
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Success,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Success), device.Source));
            }

        }

        /// <summary>
        /// Missing computer-system or operating-system data gives 0 for that figure rather than
        /// null.
        /// </summary>
        private static RapidDiscoveryMemoryInformation GetMemoryInformation(AssetType.Wmi.DataModel.WmiInformation wmiInfo)
        {
            return new RapidDiscoveryMemoryInformation
            {
                TotalMemory = wmiInfo.ComputerSystem?.TotalPhysicalMemory ?? 0,
                FreeMemory = wmiInfo.OperatingSystem?.FreePhysicalMemory ?? 0
            };
        }

        /// <summary>
        /// Builds CPU figures from the processor array and returns null for a null or empty array.
        /// Example: two processors, each with 8 cores, 16 logical processors and a 3000 MHz maximum
        /// clock, give Sockets 2, CpuCores 16, CoresPerSocket 8, ThreadsPerCore 16/8 = 2 and CpuMhz
        /// 3000. Threads per core uses only the first processor, with integer division, and falls
        /// back to its logical count when it reports 0 cores.
        /// </summary>
        private static RapidDiscoveryCpuInformation GetCpuInformation(AssetType.Wmi.DataModel.WmiInformation wmiInfo)
        {
            if (wmiInfo.Processor == null || !wmiInfo.Processor.Any())
            {
                return null;
            }
            
            return new RapidDiscoveryCpuInformation
            {
                Sockets = wmiInfo.Processor.Length,
                CpuCores = wmiInfo.Processor.Sum(r => r.NumberOfCores),
                CoresPerSocket = wmiInfo.Processor.Max(r => r.NumberOfCores),
                ThreadsPerCore = wmiInfo.Processor.First().NumberOfCores > 0 ? wmiInfo.Processor.First().NumberOfLogicalProcessors / wmiInfo.Processor.First().NumberOfCores : wmiInfo.Processor.First().NumberOfLogicalProcessors,
                CpuMhz = wmiInfo.Processor.Max(r => r.MaxClockSpeed),
                HypervisorVendor = (wmiInfo.ComputerSystem?.HypervisorPresent ?? false) ? wmiInfo.ComputerSystem?.Manufacturer : null,
                ModelName = wmiInfo.Processor.First().Name,
                Vendor = wmiInfo.Processor.First().Manufacturer,
            };
        }

        private System.Net.IPAddress[] _localIps;
        /// <summary>
        /// The local addresses are fetched on first use and then reused for the life of the
        /// orchestrator.
        /// </summary>
        private System.Net.IPAddress[] LocalIps => _localIps ?? (_localIps = NetworkTools.GetLocalIpAddresses());
        /// <summary>
        /// IPAddress equality compares the address value, so a parsed string matches an equal local
        /// address object.
        /// </summary>
        private bool IsLocalAddress(System.Net.IPAddress ip)
        {
            return LocalIps.Contains(ip);
        }
        /// <summary>
        /// IPAddress.Parse throws FormatException for anything that is not an IP literal, such as a
        /// hostname.
        /// </summary>
        private bool IsLocalAddress(string ip)
        {
            return IsLocalAddress(System.Net.IPAddress.Parse(ip));
        }

        /// <summary>
        /// Connects over WMI. When the device IP is one of this machine's own addresses, the user
        /// and password stay null and no credential id is recorded. An authentication failure marks
        /// the device Unauthorized in the Windows category and returns null, so the next credential
        /// is tried. An invalid target, a cancellation or any other error sets a matching status
        /// and rethrows.
        /// </summary>
        private async Task<IAssetAdaptor> ConnectToWmi(RapidDiscoveryDevice device, ICredential credential, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNull(credential, nameof(credential));
            Enforce.NotNull(device.IpAddress, nameof(device.IpAddress));

            bool isLocalAddress = IsLocalAddress(device.IpAddress);

            var config = new AssetType.Wmi.Configuration.WmiConfig
            {
                Host = device.IpAddress,
                User = isLocalAddress ? null : credential.UserName,
                Password = isLocalAddress ? null : await credential.GetPassword(),
            };

            Trace.Debug($"Connecting to WMI device {device.IpAddress} with User {credential.UserName}...");
            try
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connecting,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connecting), device.Source));
                onUpdate.Invoke(device);
                var target = await _session.MakeAssetConnectionAsync(config, cancellationToken: cancellationToken);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connected,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connected), device.Source));
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Windows; // this will be redundant under most circumstances but is important if its a vCenter box
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_Windows;     // somethign else will overwrite this with the distro name for most cases
                device.CredentialId = isLocalAddress ? null : credential.VaultSecretId;
                onUpdate.Invoke(device);
                // The connection information is stored under the scan's source right after
                // connecting, before any gathering.
                device.AddOrReplaceInventoryDataCollection(device.Source, device.Status.Status, target.Information);
                Trace.Debug($"Connection Succeeded.");
                return target;
            }
            catch (AssetType.Wmi.Exceptions.WmiConnectorAuthorizationException e)
            {
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Windows;
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_Windows;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Unauthorized,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Unauthorized), device.Source));
                onUpdate.Invoke(device);
                _trace.Info($"Failed Authenticating to WMI device {device.IpAddress}  with User {credential.UserName}", e);
            }
            catch (AssetType.Wmi.Exceptions.WmiConnectorInvalidTargetException e)
            {
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_OtherOs;
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_OtherOs;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.InvalidTarget,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.InvalidTarget), device.Source));
                onUpdate.Invoke(device);
                _trace.Error(e.Message);
                throw;
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled,
                    string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate.Invoke(device);
                throw;
            }
            catch (Exception e)
            {
                _trace.Error($"Failed Connecting to WMI device {device.IpAddress}", e);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, e.Message);
                onUpdate.Invoke(device);
                _trace.Error(e.Message, e);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Connects to the vSphere endpoint at the device IP. Certificate errors are ignored only
        /// when the earlier SSL check marked the device "Invalid"; a "Valid" or unchecked device
        /// uses normal validation. An authentication failure marks it Unauthorized and returns
        /// null. Server-not-found marks InvalidTarget and rethrows, first moving a VCenter-category
        /// device to OtherOs; cancellation and other errors rethrow after setting a status.
        /// </summary>
        private async Task<IAssetAdaptor> ConnectToVCenter(RapidDiscoveryDevice device, ICredential credential, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNull(credential, nameof(credential));
            Enforce.NotNull(device.IpAddress, nameof(device.IpAddress));
            
            var config = new AssetType.vSphere.Config.VSphereConfig
            {
                ServerAddress = device.IpAddress,
                Username = credential.UserName,
                Password = await credential.GetPassword(),
                IgnoreServerCertificateErrors = device.SslCertificateStatus == SslCertificateStatusInvalid
            };
            
            try
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connecting, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connecting), device.Source));
                onUpdate.Invoke(device);
                var target = await _session.MakeAssetConnectionAsync(config, cancellationToken: cancellationToken);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connected, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connected), device.Source));
                device.CredentialId = credential.VaultSecretId;
                onUpdate.Invoke(device);

                // Device status will be updated after query once the type of device is know (standalone host or vCenter Server)
                device.AddOrReplaceInventoryDataCollection(device.Source, device.Status.Status, target.Information);

                return target;
            }
            catch (vSphere.Client.DomainObjects.VSphereAuthenticationException e)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Unauthorized, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Unauthorized), device.Source));
                onUpdate.Invoke(device);
                _trace.Info("Failed authenticating to vSphere device", e);
            }
            catch (AssetType.vSphere.Exceptions.ServerNotFoundException e)
            {
                if (device.OperatingSystemCategory == Language.RapidDiscoveryOrchestrator_VCenter) // Its a vCenter with validation errors
                {
                    device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_OtherOs;
                    device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_OtherOs;
                }
                // else the status is already correct because its another OS. It does not need to change

                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.InvalidTarget, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.InvalidTarget), device.Source));
                onUpdate.Invoke(device);
                _trace.Error(e.Message);
                throw;
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate.Invoke(device);
                throw;
            }
            catch (Exception e)
            {
                _trace.Error("Failed Connecting to vSphere device", e);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, e.Message);
                onUpdate.Invoke(device);
                _trace.Error(e.Message, e);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Returns each distinct display text from the status table, which is built on the first
        /// call.
        /// </summary>
        public IEnumerable<string> GetValidStatuses()
        {
            return StatusDictionary.Select(s => s.Value).Distinct();
        }

        /// <summary>
        /// Built once, on first access, under a lock on the dictionary itself. Four general
        /// statuses are keyed with a null source and left unformatted. Then nine scan statuses are
        /// formatted for each of WMI, SSH and vCenter, 31 entries in all. Example: (SSH, Timeout)
        /// maps to the Timeout text with SSH in its placeholder.
        /// </summary>
        private ConcurrentDictionary<(string Source, RapidDiscoveryScanStatus Status), string> StatusDictionary
        {
            get
            {
                lock (_statusesDictionary)
                {
                    if (_statusesDictionary.Any())
                    {
                        return _statusesDictionary;
                    }

                    var generalStatuses = new List<RapidDiscoveryScanStatus>()
                    {
                        RapidDiscoveryScanStatus.New,
                        RapidDiscoveryScanStatus.ValidHost,
                        RapidDiscoveryScanStatus.InvalidHost,
                        RapidDiscoveryScanStatus.DnsLookupFailed
                    };

                    var scanStatuses = new List<RapidDiscoveryScanStatus>()
                    {
                        RapidDiscoveryScanStatus.Success,
                        RapidDiscoveryScanStatus.PartialSuccess,
                        RapidDiscoveryScanStatus.ConnectionError,
                        RapidDiscoveryScanStatus.Unauthorized,
                        RapidDiscoveryScanStatus.InvalidProtocol,
                        RapidDiscoveryScanStatus.InvalidTarget,
                        RapidDiscoveryScanStatus.ProtocolError,
                        RapidDiscoveryScanStatus.Timeout,
                        RapidDiscoveryScanStatus.Cancelled,
                    };

                    foreach (var generalStatus in generalStatuses)
                    {
                        _statusesDictionary[(null, generalStatus)] = RapidDiscoveryScanStatusHelper.GetStatusText(generalStatus);
                    }

                    foreach (var status in scanStatuses)
                    {
                        _statusesDictionary[(WmiConst, status)] = string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(status), WmiConst);
                        _statusesDictionary[(SshConst, status)] = string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(status), SshConst);
                        _statusesDictionary[(VCenterConst, status)] = string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(status), VCenterConst);
                    }

                    return _statusesDictionary;
                }
            }
        }

        /// <summary>
        /// Formats the device's status text with its Source and compares it to state by ordinal
        /// string equality, so it matches the texts the status table produces; a text without a
        /// placeholder is left unchanged by the format.
        /// </summary>
        public bool Comparision(RapidDiscoveryDevice device, string state)
        {
            return string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(device.Status.Status), device.Source) == state;
        }

        /// <summary>
        /// Queues every device, sets its Source to the scan's label, marks it Queued and reports it
        /// through onUpdate. CompleteAdding is called before any worker starts, so consumers stop
        /// once the queue is empty instead of waiting for more items.
        /// </summary>
        private static BlockingCollection<RapidDiscoveryDevice> BuildDevicesConcurrentCollection(IEnumerable<RapidDiscoveryDevice> devices, string source, Action<RapidDiscoveryDevice> onUpdate)
        {
            var devicesConcurrent = new BlockingCollection<RapidDiscoveryDevice>();
            foreach (var device in devices)
            {
                devicesConcurrent.Add(device);
                device.Source = source;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Queued, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Queued), device.Source));
                onUpdate.Invoke(device);
            }

            devicesConcurrent.CompleteAdding();
            return devicesConcurrent;
        }
    }
}
