/*
 * Keeps an in-memory inventory of discovered devices and runs the discovery and per-device scans
 * that fill and enrich it. Devices arrive from an Active Directory query, a network sweep or a
 * JSON import. Each is mapped to RapidDiscoveryDevice and passed through AddDevices and AddDevice,
 * which merge entries that share an IP address or hostname. AddDevice also keeps the list and its
 * three lookup dictionaries in step under one lock. SSH and WMI scans queue the selected devices
 * in a BlockingCollection drained by a fixed number of workers. Each worker tries credentials in
 * order, connects, gathers, then re-adds the device so merging applies again, and every status
 * change goes out through the onUpdate callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using GartaTro.AssetType.DiscoveryActiveDirectory;
using GartaTro.AssetType.DiscoveryActiveDirectory.Common;
using GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions;
using GartaTro.AssetType.DiscoveryNetworkSweep.Common;
using GartaTro.AssetType.DiscoveryNetworkSweep.Configuration;
using GartaTro.AssetType.DiscoveryNetworkSweep.Models;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.Exceptions;
using GartaTro.AssetType.Wmi.Configuration;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.AssetType.Wmi.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.CredentialManagement;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.Contracts;
using GartaTro.RapidDiscovery.Orchestrator.Exceptions;
using GartaTro.RapidDiscovery.Orchestrator.QueryBuilders;
using GartaTro.RapidDiscovery.Orchestrator.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GartaTro.RapidDiscovery.Orchestrator
{
    /// <summary>
    /// Scans resolve credential group ids to credentials through GetCredentials. The device list
    /// and indexes are changed only inside AddDevice and RemoveDevices, both under _lock.
    /// </summary>
    public class RapidDiscoveryOrchestrator : CredentialGroupsManager, IRapidDiscoveryOrchestrator
    {
        /// <summary>
        /// Source labels stamped on scanned devices; they are the format argument in status texts
        /// and a key part in the status dictionary.
        /// </summary>
        private const string WmiConst = "WMI";
        private const string SshConst = "SSH";
        /// <summary>
        /// Insertion-ordered master list. A merged device is removed and appended again, so it
        /// moves to the end. GetDevices returns this same object, so callers see later changes
        /// through it.
        /// </summary>
        private readonly List<RapidDiscoveryDevice> _devices = new List<RapidDiscoveryDevice>();
        /// <summary>
        /// Lookup indexes kept in step with _devices by AddDevice and RemoveDevices. A device is
        /// indexed under a key only when that key is not blank, so a device with a blank Id stays
        /// in the list but GetDevice and RemoveDevices cannot reach it.
        /// </summary>
        private readonly ConcurrentDictionary<string, RapidDiscoveryDevice> _devicesById = new ConcurrentDictionary<string, RapidDiscoveryDevice>();
        /// <summary>
        /// AddDevice looks here first, then in the hostname index, to find a device to merge into.
        /// </summary>
        private readonly ConcurrentDictionary<string, RapidDiscoveryDevice> _devicesByIpAddress = new ConcurrentDictionary<string, RapidDiscoveryDevice>();
        private readonly ConcurrentDictionary<string, RapidDiscoveryDevice> _devicesByHostname = new ConcurrentDictionary<string, RapidDiscoveryDevice>();
        private readonly ICollectorSession _session;
        private readonly ITrace _trace;
        private readonly IRapidDiscoveryFileProvider _fileProvider;
        private readonly ILambdaBuilder _lambdaBuilder;
        /// <summary>
        /// Backing store for StatusDictionary, keyed by source (null for statuses not tied to a
        /// source) and status, mapped to display text.
        /// </summary>
        private readonly ConcurrentDictionary<(string source, RapidDiscoveryScanStatus status), string> _statusesDictionary = new ConcurrentDictionary<(string, RapidDiscoveryScanStatus), string>();
        /// <summary>
        /// Guards the list and the three indexes. Monitor locks are re-entrant, and AddDevice
        /// relies on that: while holding the lock it calls RemoveDevices, which takes it again and
        /// calls GetDevice, which takes it a third time.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Number of scan workers started per scan; falls back to 10 when the default task factory
        /// reports no scheduler.
        /// </summary>
        private readonly int _concurrencyLevel = Task.Factory.Scheduler?.MaximumConcurrencyLevel ?? 10;
        /// <summary>
        /// Cache behind LocalIps, filled on first use.
        /// </summary>
        private IPAddress[] _localIps;

        /// <summary>
        /// A null file provider or lambda builder is replaced with the default implementation.
        /// </summary>
        public RapidDiscoveryOrchestrator(ICollectorSession session, IRapidDiscoveryFileProvider fileProvider, ILambdaBuilder lambdaBuilder = null) : base(session, "RapidDiscovery")
        {
            _session = session;
            _trace = new ContextLogger(_session.Log, "Rapid Discovery Orchestrator");

            _fileProvider = fileProvider ?? new RapidDiscoveryFileProvider();
            _lambdaBuilder = lambdaBuilder ?? new LambdaBuilder();
        }

        /// <summary>
        /// Uses the default file provider and lambda builder.
        /// </summary>
        public RapidDiscoveryOrchestrator(ICollectorSession session) : this(session, null, null)
        {
        }

        /// <summary>
        /// Packs the whole current device list into a single devices.json entry, adds it to the
        /// consumer, and only then commits, so the entry is part of the committed set.
        /// </summary>
        public async Task Commit(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(consumer, nameof(consumer));

            var entry = new TempFile(null, "devices.json", EntryDataTypes.Json);
            await entry.AddContent(JToken.FromObject(GetDevices()));
            await consumer.Add(entry, cancellationToken);
            await consumer.CommitAsync(progress, cancellationToken);
        }

        /// <summary>
        /// Reads computer records for the chosen organizational units and adds them to the
        /// inventory. Returns how many were new rather than merged into devices already known by IP
        /// or hostname.
        /// </summary>
        public async Task<uint> DoActiveDirectoryDiscovery(ActiveDirectoryScanOptions adScanOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                // Three steps: connect, query, add.
                var progressHandler = new StepProgressHandler(progress, 3, _trace);

                var model = new ActiveDirectoryConfiguration
                {
                    GetOrganizationalUnitsOnConnect = adScanOptions.GetOrganizationalUnitsOnConnect,
                    AdPath = adScanOptions.AdPath,
                    Username = adScanOptions.Username,
                    Password = adScanOptions.Password,
                    DnsServers = adScanOptions.DnsServers
                };

                var connection = await _session.MakeAssetConnectionAsync(model, progressHandler.NextStepProgress(), cancellationToken);
                var data = await connection.QueryAsync<IEnumerable<ComputerRecord>>(adScanOptions.OrganizationalUnits, progressHandler.NextStepProgress(), cancellationToken);
                var computers = ObjectMapper.Mapper.Map<IEnumerable<ComputerRecord>, IEnumerable<RapidDiscoveryDevice>>(data).ToList();
                
                var newDevices = AddDevices(computers, progressHandler.NextStepProgress(), cancellationToken);

                progressHandler.Complete();
                return (uint)newDevices;
            }
            catch (ActiveDirectoryAuthenticationFailedException ex)
            {
                // Authentication failures are rethrown as the orchestrator's authentication
                // exception. It carries the AD exception's inner cause rather than the AD
                // exception itself. Every other error is logged and rethrown unchanged.
                _trace.Error(ex.Message, ex);
                throw new RapidDiscoveryOrchestratorAuthenticationException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                _trace.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Sweeps the range in networkMask, probing port 22 (labelled Linux) and port 135 (labelled
        /// Windows), with hostname lookups through the given DNS servers. Adds the hosts found and
        /// returns how many were new.
        /// </summary>
        public async Task<uint> DoNetworkDiscovery(IPAddress[] dnsServers, string networkMask, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                var config = new DiscoveryNetworkSweepConfig();
                // Four steps: connect, query, a bare step closed by NextStep after the query, and
                // add.
                var nsProgress = new StepProgressHandler(progress, 4, _trace);

                var asset = await _session.MakeAssetConnectionAsync(config, nsProgress.NextStepProgress(), cancellationToken);

                // Invalid hosts are left out of the sweep result while invalid targets are kept.
                var options = new DiscoveryNetworkSweepOptions
                {
                    Range = networkMask,
                    DoHostnameLookup = true,
                    IncludeInvalidHosts = false,
                    IncludeInvalidTargets = true,
                    Protocols = new[] {new KeyValuePair<string,ushort>(Language.RapidDiscoveryOrchestrator_Linux, 22), new KeyValuePair<string,ushort>(Language.RapidDiscoveryOrchestrator_Windows, 135) },
                    DnsServers = dnsServers,
                };
                
                var data = await asset.QueryAsync<IEnumerable<DiscoverData>>(options, nsProgress.NextStepProgress(), cancellationToken);
                nsProgress.NextStep();

                var network = ObjectMapper.Mapper.Map<IEnumerable<DiscoverData>, IEnumerable<RapidDiscoveryDevice>>(data).ToList();
                
                // Mapped sweep results go through the same merge logic as every other source, so a
                // host already known by IP or hostname is merged, not duplicated.
                var newDevices = AddDevices(network, nsProgress.NextStepProgress(), cancellationToken);

                nsProgress.Complete();

                return (uint)newDevices;
            }
            catch (Exception ex)
            {
                _trace.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Selects known devices whose Id equals one of the targets. Order follows _devices, ids
        /// not in the inventory are dropped, and a repeated target still selects the device once.
        /// </summary>
        public Task<RapidDiscoveryScanResult> DoSshScan(IEnumerable<string> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var devices = (from device in _devices where targets.Any(i => i.Equals(device.Id)) select device).ToArray();
            return ExecuteDeviceScansAsync(DeviceScanType.SSH, devices, credentialGroups.ToArray(), onDeviceUpdateAction, progress, cancellationToken);
        }

        /// <summary>
        /// Same selection as DoSshScan, run with the WMI scan type.
        /// </summary>
        public Task<RapidDiscoveryScanResult> DoWmiScan(IEnumerable<string> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var devices = (from device in _devices where targets.Any(i => i.Equals(device.Id)) select device).ToArray();
            return ExecuteDeviceScansAsync(DeviceScanType.WMI, devices.ToArray(), credentialGroups.ToArray(), onDeviceUpdateAction, progress, cancellationToken);
        }

        /// <summary>
        /// Writes the whole list as indented JSON, with IP addresses through IpAddressConverter,
        /// enums as names and null properties left out. Any serialize or write failure is logged
        /// and wrapped in RapidDiscoveryOrchestratorException.
        /// </summary>
        public async Task ExportDevices(string jsonFilename)
        {
            try
            {
                var settings = new JsonSerializerSettings
                {
                    Converters = new List<JsonConverter>() { new IpAddressConverter(), new StringEnumConverter() },
                    Formatting = Formatting.Indented,
                    NullValueHandling = NullValueHandling.Ignore
                };
                var devicesJson = JsonConvert.SerializeObject(_devices, settings);
                await _fileProvider.WriteAllTextAsync(jsonFilename, devicesJson);
            }
            catch (Exception ex)
            {
                _trace.Error(ex.Message, ex);
                throw new RapidDiscoveryOrchestratorException(Language.RapidDiscoveryOrchestrator_Import_FileInvalidMessage, ex);
            }
        }

        /// <summary>
        /// Returns null for an unknown id. A null deviceId makes ConcurrentDictionary throw
        /// ArgumentNullException.
        /// </summary>
        public RapidDiscoveryDevice GetDevice(string deviceId)
        {
            lock (_lock)
            {
                _devicesById.TryGetValue(deviceId, out var device);
                return device;
            }
        }

        /// <summary>
        /// Counts the list itself, including devices whose blank Id keeps them out of the id index.
        /// </summary>
        public int GetDevicesCount()
        {
            return _devices.Count;
        }

        /// <summary>
        /// Returns the internal list rather than a copy.
        /// </summary>
        public IEnumerable<RapidDiscoveryDevice> GetDevices()
        {
            return _devices;
        }

        /// <summary>
        /// With no filter or no conditions the full list is returned. Otherwise the builder
        /// compiles the conditions into one predicate, and the result is a lazy Where over
        /// _devices. The catch covers building the predicate; the predicate itself runs when the
        /// caller enumerates.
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
            catch (Exception ex)
            {
                _trace.Log(LogLevel.Error, ex.Message, ex);
                throw new RapidDiscoveryOrchestratorException(Language.RapidDiscoveryOrchestrator_FilterError, ex);
            }
        }

        /// <summary>
        /// Reads the file, deserializes a device list and adds it the same way as discovered
        /// devices, so entries matching an existing IP or hostname are merged. Returns the number
        /// of new devices. Parsing and adding run on the thread pool.
        /// </summary>
        public async Task<uint> ImportDevices(string jsonFilename, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string jsonContent;
            List<RapidDiscoveryDevice> importedDevices;
            try
            {
                jsonContent = await _fileProvider.ReadAllTextAsync(jsonFilename);
                importedDevices = await Task.Run(() => JsonConvert.DeserializeObject<List<RapidDiscoveryDevice>>(jsonContent));
                return (uint)await Task.Run(() => AddDevices(importedDevices, progress, cancellationToken));
            }
            catch (Exception ex)
            {
                _trace.Error(ex.Message, ex);
                // Read, parse and add failures all end here, cancellation in AddDevices included.
                // The message template is formatted with the underlying error message.
                throw new RapidDiscoveryOrchestratorException(string.Format(Language.RapidDiscoveryOrchestrator_Import_FileInvalidMessage, ex.Message), ex);
            }
        }

        /// <summary>
        /// Removes each device from the list and from every index it was stored under; unknown ids
        /// are skipped. The lock is taken per id, so other threads may add or remove devices
        /// between two ids.
        /// </summary>
        public void RemoveDevices(IEnumerable<string> deviceIds)
        {
            foreach (var deviceId in deviceIds)
            {
                lock (_lock)
                {
                    var device = GetDevice(deviceId);

                    if (device == null)
                    {
                        continue;
                    }

                    _trace.Debug("Removing Device " + device.Id + " Ip: " + device.IpAddress + " Hostname: " + device.HostName);
                    // Keys are removed only when not blank, matching the condition under which
                    // AddDevice indexed them.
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
        /// Connects only to read the organizational units reported in the connection's information;
        /// no query is run. The handler is sized for three steps but only the connection step is
        /// taken here.
        /// </summary>
        public async Task<IEnumerable<string>> GetActiveDirectoryOrganizationalUnits(ActiveDirectoryScanOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                var progressHandler = new StepProgressHandler(progress, 3, _trace);

                var model = new ActiveDirectoryConfiguration()
                {
                    DnsServers = options.DnsServers,
                    AdPath = options.AdPath,
                    Username = options.Username,
                    Password = options.Password
                };

                var connection = await _session.MakeAssetConnectionAsync(model, progressHandler.NextStepProgress(), cancellationToken);
                return connection.Information.ToObject<ActiveDirectoryInformation>().OrganizationalUnits;
            }
            catch (ActiveDirectoryAuthenticationFailedException ex)
            {
                // Unlike in DoActiveDirectoryDiscovery, the authentication failure is translated
                // here without being logged.
                throw new RapidDiscoveryOrchestratorAuthenticationException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                _trace.Error(ex.Message, ex);
                throw;
            }
        }

        private (bool isNewDevice, RapidDiscoveryDevice device) AddDevice(RapidDiscoveryDevice device)
        {
            lock (_lock)
            {
                // Null input yields (false, null) and is not counted as new.
                if (device == null)
                {
                    return (false, null);
                }
                var isNewDevice = true;
                // The IP match takes precedence; the hostname index is consulted only when the IP
                // is blank or not found.
                if (!string.IsNullOrWhiteSpace(device.IpAddress) && _devicesByIpAddress.TryGetValue(device.IpAddress, out var existingDevice) ||
                    (!string.IsNullOrWhiteSpace(device.HostName) && _devicesByHostname.TryGetValue(device.HostName, out existingDevice)))
                {
                    // Removing first clears the existing device's old keys, so after Merge it can
                    // be re-indexed under whatever keys it now has.
                    RemoveDevices(new List<string>() { existingDevice.Id });
                    existingDevice.Merge(device);
                    _trace.Debug("Merging Device " + device.Id + " Ip: " + device.IpAddress + " Hostname: " + device.HostName + " into " + existingDevice.Id);
                    device = existingDevice;
                    isNewDevice = false;
                }

                _trace.Debug("Adding Device " + device.Id + " Ip: " + device.IpAddress + " Hostname: " + device.HostName);
                // In the merge case this appends the existing device again. The assignments below
                // overwrite any index entry for the same key with this device.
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

                return (isNewDevice, device);
            }
        }

        /// <summary>
        /// Adds devices one at a time through AddDevice, checking cancellation before each and
        /// taking one progress step per device, and returns how many were new. Devices added before
        /// a cancellation stay in the inventory.
        /// </summary>
        private int AddDevices(IEnumerable<RapidDiscoveryDevice> devices, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var newDevicesCount = 0;
            // Avoids copying when the input is already an array. A null sequence throws here.
            var devArr = devices as RapidDiscoveryDevice[] ?? devices.ToArray();
            var progressHandler = new StepProgressHandler(progress, devArr.Length, _trace);
            foreach (var device in devArr)
            {
                cancellationToken.ThrowIfCancellationRequested();
                progressHandler.NextStepProgress();
                var addedDevice = AddDevice(device);

                if (addedDevice.isNewDevice)
                {
                    newDevicesCount++;
                }
            }

            progressHandler.Complete();
            return newDevicesCount;
        }
        
        /// <summary>
        /// Queues the devices, starts _concurrencyLevel workers that drain the queue and waits for
        /// all of them. It then marks anything still in an intermediate state as cancelled. Returns
        /// success and failure counts, each device counted once.
        /// </summary>
        private async Task<RapidDiscoveryScanResult> ExecuteDeviceScansAsync(DeviceScanType scanType, RapidDiscoveryDevice[] devices, Guid[] credentialGroups, Action<RapidDiscoveryDevice> onUpdate, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNullOrEmpty(devices, nameof(devices));
            Enforce.NotNullOrEmpty(credentialGroups, nameof(credentialGroups));

            // The source label chosen here is stamped on every queued device and used in all its
            // status texts for this scan.
            var source = scanType == DeviceScanType.SSH ? SshConst : WmiConst;

            Trace.Debug(string.Format("Starting {0} Scan.", scanType));

            var scanResult = new RapidDiscoveryScanResult()
            {
                SuccessResults = 0,
                FailedResults = 0
            };

            cancellationToken.ThrowIfCancellationRequested();

            // Each device gets the source and Queued status and is reported before any worker
            // starts.
            var devicesConcurrent = BuildDevicesConcurrentCollection(devices, source, onUpdate);

                // Two progress steps per device, matching the two NextStep calls in each device
                // scan, plus one step per worker when it finishes.
                var progressHandler = new StepProgressHandler(progress, devicesConcurrent.Count*2 + _concurrencyLevel + 1, _trace);

                // Example: 5 devices and 10 workers give 5*2 + 10 + 1 = 21 expected steps.
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A null credential list becomes an empty array.
                    var credentials = (await GetCredentials(credentialGroups))?.ToArray() ?? System.Array.Empty<ICredential>();

                    // The awaited tasks are the ContinueWith continuations. They finish whether a
                    // worker ended normally, faulted or was cancelled, so WhenAll does not surface
                    // worker exceptions here.
                    await Task.WhenAll(StartDevicesConcurrentProcessing(scanType, onUpdate, scanResult, devicesConcurrent, progressHandler, credentials, cancellationToken));

                    // Runs only after every worker has stopped, so no worker can still be taking
                    // devices from the queue.
                    ProcessDevicesStatusFromResult(onUpdate, scanResult, devicesConcurrent);
                }
                finally
                {
                    // Progress is completed even when credential lookup or the workers throw.
                    progressHandler.Complete();
                }

                return scanResult;
        }

        /// <summary>
        /// Drains whatever the workers left in the completed queue, as happens when cancellation
        /// stops them. Any device whose status still carries an Intermediate flag bit becomes
        /// Cancelled, is reported and counts as a failure. Normally the queue is already empty and
        /// nothing happens.
        /// </summary>
        private static void ProcessDevicesStatusFromResult(Action<RapidDiscoveryDevice> onUpdate, RapidDiscoveryScanResult scanResult, BlockingCollection<RapidDiscoveryDevice> devicesConcurrent)
        {
            foreach (var device in devicesConcurrent.GetConsumingEnumerable())
            {
                // A bitwise test, so it matches any status sharing a bit with Intermediate.
                if ((device.Status.Status & RapidDiscoveryScanStatus.Intermediate) != 0)
                {
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                    onUpdate(device);
                    scanResult.FailedResults++;
                }
            }
        }

        /// <summary>
        /// Starts _concurrencyLevel workers that share one queue; each takes devices until the
        /// queue is empty and completed, or the token is cancelled. Each returned task is the
        /// continuation that advances progress by one step when its worker ends, however it ends.
        /// </summary>
        private Task[] StartDevicesConcurrentProcessing(DeviceScanType scanType, Action<RapidDiscoveryDevice> onUpdate, RapidDiscoveryScanResult scanResult, BlockingCollection<RapidDiscoveryDevice> devicesConcurrent, StepProgressHandler progressHandler, ICredential[] credentials, CancellationToken cancellationToken)
        {
            var tasks = new Task[_concurrencyLevel];

            for (var i = 0; i < _concurrencyLevel; i++)
            {
                tasks[i] = Task.Run(async () =>
                {
                    // Cancelling the token makes this enumeration throw
                    // OperationCanceledException. That ends the worker and can leave devices in
                    // the queue for ProcessDevicesStatusFromResult.
                    foreach (var device in devicesConcurrent.GetConsumingEnumerable(cancellationToken))
                    {
                        bool success;
                        try
                        {
                            if (scanType == DeviceScanType.SSH)
                            {
                                success = await ExecuteDeviceSshScanAsync(device, credentials, onUpdate, progressHandler, cancellationToken);
                            }
                            else
                            {
                                success = await ExecuteDeviceWmiScanAsync(device, credentials, onUpdate, progressHandler, cancellationToken);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception escaping a device scan marks the device ProtocolError,
                            // reports it and counts it as failed, so the worker moves on to the
                            // next device.
                            _trace.Error(ex.Message, ex);
                            device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, ex.Message);
                            onUpdate(device);
                            success = false;
                        }

                        // Workers run concurrently and the counters are plain increments, so they
                        // are updated under a lock on the shared result.
                        lock (scanResult)
                        {
                            if (success)
                            {
                                scanResult.SuccessResults++;
                            }
                            else
                            {
                                scanResult.FailedResults++;
                            }
                        }
                    }
                }).ContinueWith(x => progressHandler.NextStepProgress());
            }

            return tasks;
        }

        /// <summary>
        /// Tries credentials in order until one connects. ConnectToSsh returns null on an
        /// authentication failure, so the next credential is tried; any other connection error ends
        /// the scan with false. If every credential is refused, asset stays null and
        /// GatherSshTarget returns false, leaving the last Unauthorized status in place.
        /// </summary>
        private async Task<bool> ExecuteDeviceSshScanAsync(RapidDiscoveryDevice device, ICredential[] credentials, Action<RapidDiscoveryDevice> onUpdate, IStepProgressHandler progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNullOrEmpty(credentials, nameof(credentials));

            IAssetAdaptor asset = null;

            // This and the second NextStep are the two per-device steps in the scan's progress
            // total.
            progress.NextStep();

            foreach (var credential in credentials)
            {
                try
                {
                    asset = await ConnectToSsh(device, credential, onUpdate, cancellationToken);
                }
                catch (Exception error)
                {
                    // ConnectToSsh has already set the device status for the errors it catches;
                    // this only logs and reports failure.
                    Trace.Warn("Failed to connect to " + device.IpAddress + " on Ssh.", error);
                    return false;
                }

                if (asset != null)
                {
                    break;
                }
            }
            progress.NextStep();
            return await GatherSshTarget(asset, device, onUpdate, cancellationToken);
        }
        
        /// <summary>
        /// Queries full SSH information over an open connection, copies it onto the device and adds
        /// the device again so merging by IP or hostname applies. Returns true only when data was
        /// gathered. With a null asset it returns false and leaves the status unchanged.
        /// </summary>
        private async Task<bool> GatherSshTarget(IAssetAdaptor asset, RapidDiscoveryDevice device, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            try
            {

                if (asset != null)
                {
                    _trace.Debug("Gathering SSH device " + device.IpAddress + ".");
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Gathering, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Gathering), device.Source));
                    onUpdate(device);
                    var information = await asset.QueryAsync<SshInformation>(null, cancellationToken);
                    // Takes the device out of all collections before its hostname may change,
                    // dropping stale index keys. AddDevice below re-indexes it under the new
                    // values.
                    RemoveDevices(new[] { device.Id });
                    _trace.Debug("Gathered SSH device " + device.IpAddress + ". Translating...");

                    // Keeps a hostname already known and fills it from the device only when blank.
                    device.HostName = string.IsNullOrWhiteSpace(device.HostName) ? information.HostName : device.HostName;
                    device.Domain = information.DomainName;
                    device.OperatingSystemName = information.DistroName;
                    device.OperatingSystemCategory = information.OperatingSystem;
                    device.SerialNumber = information.SerialNumber;
                    device.Uuid = information.Uuid;
                    device.Vendor = information.Manufacturer;
                    device.Model = information.ProductName;
                    device.CpuInformation = ObjectMapper.Mapper.Map<SshCpuInfo, RapidDiscoveryCpuInformation>(information.CpuInfo);
                    device.MemoryInformation = ObjectMapper.Mapper.Map<SshMemoryInfo, RapidDiscoveryMemoryInformation>(information.MemoryInfo);
                    // Replaces the connection information stored by ConnectToSsh with the full
                    // gathered information.
                    device.InventoryData = JToken.FromObject(information);
                    // Success or PartialSuccess depends on whether a distro name came back.
                    SetDeviceScanStatusFromOsName(device);
                    device.ScanTimeStamp = DateTime.UtcNow;

                    var (isNewDevice, resultDevice) = AddDevice(device);

                    // When merged into another device, that device is reported with its merged
                    // data. Then this scanned object is reported with its status set to None.
                    if (isNewDevice)
                    {
                        onUpdate(device);
                    }
                    else
                    {
                        onUpdate(resultDevice);
                        device.Status.Status = RapidDiscoveryScanStatus.None;
                        onUpdate(device);
                    }
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation during gathering leaves the device Cancelled and the scan counted
                // as failed.
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate(device);
            }
            catch (Exception err)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, err.Message);
                onUpdate(device);
                _trace.Error(err.Message, err);
            }

            return false;
        }
        
        /// <summary>
        /// Opens an SSH connection with one credential and records the outcome on the device.
        /// Success returns the asset, and an authentication failure returns null so the caller can
        /// try the next credential. Other failures are reported on the device and rethrown.
        /// </summary>
        private async Task<IAssetAdaptor> ConnectToSsh(RapidDiscoveryDevice device, ICredential credential, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            // The password is fetched before the try, so a failure there reaches the caller
            // without a status change.
            var config = new SshConfig
            {
                Host = device.IpAddress,
                User = credential.UserName,
                Password = await credential.GetPassword()
            };

            _trace.Debug("Connecting to SSH device " + device.IpAddress + " with User " + credential.UserName + "...");
            try
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connecting, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connecting), device.Source));
                onUpdate(device);
                var newAsset = await _session.MakeAssetConnectionAsync(config, null, cancellationToken);
                // Connection information serves as interim inventory, and the OS fields hold the
                // Linux label until gathering fills them. CredentialId records which vault secret
                // connected.
                device.InventoryData = newAsset.Information;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connected, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connected), device.Source));
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Linux;
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_Linux;
                device.CredentialId = credential.VaultSecretId;
                onUpdate(device);

                _trace.Info("Connected to SSH device " + device.IpAddress + ".");
                return newAsset;
            }
            catch (SshAuthenticationException ex)
            {
                // A refused login is still recorded as a Linux detection, using the detected-OS
                // wording for the name.
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Linux;
                device.OperatingSystemName = string.Format(Language.RapidDiscoveryOrchestrator_OsDetected, Language.RapidDiscoveryOrchestrator_Linux);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Unauthorized, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Unauthorized), device.Source));
                onUpdate(device);
                _trace.Info("Failed Authenticate to SSH device " + device.IpAddress + " with user " + config.User + ".", ex);
                return null;
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate(device);
                throw;
            }
            catch (SshConnectionException ex)
            {
                // An invalid device is labelled as another OS with InvalidProtocol and the
                // credential id kept. Timeouts become Timeout, and other connection errors become
                // ConnectionError.
                if (ex.Error == SshConnectionError.InvalidDevice)
                {
                    device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_OtherOs;
                    device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_OtherOs;
                    device.CredentialId = credential.VaultSecretId;
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.InvalidProtocol, ex.Message);
                    onUpdate(device);
                }
                else
                {
                    device.Status = ex.Error == SshConnectionError.ConnectionTimeout ? new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Timeout, ex.Message) : new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, ex.Message);
                }
                onUpdate(device);
                _trace.Error("Failed Connection to SSH device " + device.IpAddress + ".", ex);
                throw;
            }
            catch (Exception ex)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, ex.Message);
                onUpdate(device);
                _trace.Error("Failed Connection to SSH device " + device.IpAddress + ".", ex);
                throw;
            }
        }
        
        /// <summary>
        /// Same credential loop and progress steps as the SSH scan, connecting through ConnectToWmi
        /// and gathering through GatherWmiTarget.
        /// </summary>
        private async Task<bool> ExecuteDeviceWmiScanAsync(RapidDiscoveryDevice device, ICredential[] credentials, Action<RapidDiscoveryDevice> onUpdate, IStepProgressHandler progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNullOrEmpty(credentials, nameof(credentials));

            IAssetAdaptor asset = null;

            progress.NextStep();

            foreach (var credential in credentials)
            {
                try
                {
                    asset = await ConnectToWmi(device, credential, onUpdate, cancellationToken);
                }
                catch (Exception error)
                {
                    // ConnectToWmi has already set the device status for the errors it catches.
                    Trace.Warn("Failed to connect to " + device.IpAddress + " on Wmi.", error);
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
        /// Queries full WMI information, copies it onto the device and adds the device again so
        /// merging applies; the return value and merge reporting follow GatherSshTarget.
        /// </summary>
        private async Task<bool> GatherWmiTarget(IAssetAdaptor asset, RapidDiscoveryDevice device, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            try
            {
                if (asset != null)
                {
                    Trace.Debug("Gathering WMI device " + device.IpAddress + "...");
                    device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Gathering, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Gathering), device.Source));
                    onUpdate(device);
                    var information = await asset.QueryAsync<WmiInformation>(null, cancellationToken);
                    RemoveDevices(new[] { device.Id });
                    Trace.Debug("Transforming WMI device " + device.IpAddress + "...");
                    device.InventoryData = JToken.FromObject(information);
                    // Unlike the SSH path, the hostname is always replaced, taken from DNSHostName
                    // or else Name, and may become null.
                    device.HostName = information.ComputerSystem?.DNSHostName ?? information.ComputerSystem?.Name;
                    device.Domain = information.ComputerSystem?.Domain;
                    device.SerialNumber = information.SerialNumber;
                    device.Uuid = information.ComputerSystemProduct?.UUID;
                    device.Vendor = information.ComputerSystem?.Manufacturer;
                    device.Model = information.ComputerSystemProduct?.Name;
                    device.OperatingSystemName = information.OperatingSystem?.Caption;
                    // The category is fixed as Windows; the name comes from the OS caption, and a
                    // missing caption leads to PartialSuccess below.
                    device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Windows;
                    device.CpuInformation = GetCpuInformation(information);
                    device.MemoryInformation = GetMemoryInformation(information);
                    SetDeviceScanStatusFromOsName(device);
                    device.ScanTimeStamp = DateTime.UtcNow;

                    var (isNewDevice, resultDevice) = AddDevice(device);

                    if (isNewDevice)
                    {
                        onUpdate(device);
                    }
                    else
                    {
                        onUpdate(resultDevice);
                        _trace.Debug("Setting Status to None on device " + device.Id);
                        device.Status.Status = RapidDiscoveryScanStatus.None;
                        onUpdate(device);
                    }

                    Trace.Debug("Successful collection on device " + device.IpAddress + "...");
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate(device);
            }
            catch (Exception err)
            {
                Trace.Error("Failed Gathering on device " + device.IpAddress, err);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ProtocolError, err.Message);
                onUpdate(device);
                _trace.Error(err.Message, err);
            }

            return false;
        }

        /// <summary>
        /// Success when an OS name was found, PartialSuccess otherwise; both texts are formatted
        /// with the device's source.
        /// </summary>
        private static void SetDeviceScanStatusFromOsName(RapidDiscoveryDevice device)
        {
            if (string.IsNullOrWhiteSpace(device.OperatingSystemName))
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.PartialSuccess, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.PartialSuccess), device.Source));
                return;
            }
            device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Success, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Success), device.Source));
        }

        /// <summary>
        /// Missing computer-system or OS data gives 0 for the corresponding figure instead of
        /// failing.
        /// </summary>
        private static RapidDiscoveryMemoryInformation GetMemoryInformation(WmiInformation wmiInfo)
        {
            return new RapidDiscoveryMemoryInformation
            {
                TotalMemory = wmiInfo.ComputerSystem?.TotalPhysicalMemory ?? 0,
                FreeMemory = wmiInfo.OperatingSystem?.FreePhysicalMemory ?? 0,
            };
        }

        /// <summary>
        /// Each processor entry counts as a socket, with core totals summed and per-socket cores
        /// taken as the maximum. Threads per core come from the first entry by integer division, or
        /// equal its logical count when it reports 0 cores. Example: two entries of 8 cores and 16
        /// logical processors give 2 sockets, 16 cores, 8 per socket and 2 threads per core. With
        /// no entries the result is null.
        /// </summary>
        private static RapidDiscoveryCpuInformation GetCpuInformation(WmiInformation wmiInfo)
        {
            if (wmiInfo.Processor == null || !wmiInfo.Processor.Any())
            {
                return null;
            }

            return new RapidDiscoveryCpuInformation
            {
                Sockets = wmiInfo.Processor.Length,
                CpuCores = wmiInfo.Processor.Sum(x => x.NumberOfCores),
                CoresPerSocket = wmiInfo.Processor.Max(x => x.NumberOfCores),
                ThreadsPerCore = wmiInfo.Processor.First().NumberOfCores > 0 ? wmiInfo.Processor.First().NumberOfLogicalProcessors / wmiInfo.Processor.First().NumberOfCores : wmiInfo.Processor.First().NumberOfLogicalProcessors,
                CpuMhz = wmiInfo.Processor.Max(x => x.MaxClockSpeed),
                HypervisorVendor = wmiInfo.ComputerSystem?.HypervisorPresent == true ? wmiInfo.ComputerSystem?.Manufacturer : null,
                ModelName = wmiInfo.Processor.First().Name,
                Vendor = wmiInfo.Processor.First().Manufacturer,
            };
        }

        /// <summary>
        /// Computed once through NetworkTools on first use and not refreshed afterwards.
        /// </summary>
        private IPAddress[] LocalIps => _localIps ?? (_localIps = NetworkTools.GetLocalIpAddresses());

        /// <summary>
        /// Contains compares with IPAddress.Equals, so the address family and bytes must match.
        /// </summary>
        private bool IsLocalAddress(IPAddress ip)
        {
            return LocalIps.Contains(ip);
        }
        
        /// <summary>
        /// IPAddress.Parse throws FormatException on a string that is not an address. In
        /// ConnectToWmi that happens before the try, so the scan counts a failure without a status
        /// change.
        /// </summary>
        private bool IsLocalAddress(string ip)
        {
            return IsLocalAddress(IPAddress.Parse(ip));
        }

        /// <summary>
        /// Same contract as ConnectToSsh: the asset on success, null on an authorization failure so
        /// the next credential is tried, and other failures reported and rethrown.
        /// </summary>
        private async Task<IAssetAdaptor> ConnectToWmi(RapidDiscoveryDevice device, ICredential credential, Action<RapidDiscoveryDevice> onUpdate, CancellationToken cancellationToken)
        {
            Enforce.NotNull(device, nameof(device));
            Enforce.NotNull(credential, nameof(credential));
            Enforce.NotNull(device.IpAddress, nameof(device.IpAddress));

            // When the device's IP belongs to this machine, the connection uses no user or
            // password and no credential id is recorded.
            bool isLocal = IsLocalAddress(device.IpAddress);

            var config = new WmiConfig()
            {
                Host = device.IpAddress,
                User = isLocal ? null : credential.UserName,
                Password = isLocal ? null : await credential.GetPassword()
            };

            Trace.Debug("Connecting to WMI device " + device.IpAddress + " with User " + credential.UserName + "...");

            try
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connecting, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connecting), device.Source));
                onUpdate(device);
                var newAsset = await _session.MakeAssetConnectionAsync(config, null, cancellationToken);
                device.InventoryData = newAsset.Information;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Connected, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Connected), device.Source));
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Windows;
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_Windows;
                device.CredentialId = isLocal ? null : credential.VaultSecretId;
                onUpdate(device);
                Trace.Debug("Connection Succeeded.");
                return newAsset;
            }
            catch (WmiConnectorAuthorizationException ex)
            {
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_Windows;
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_Windows;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Unauthorized, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Unauthorized), device.Source));
                onUpdate(device);
                _trace.Info("Failed Authenticating to WMI device " + device.IpAddress + "  with User " + credential.UserName, ex);
                return null;
            }
            catch (WmiConnectorInvalidTargetException ex)
            {
                // An invalid target is labelled as another OS. The rethrow ends the credential
                // loop for this device.
                device.OperatingSystemCategory = Language.RapidDiscoveryOrchestrator_OtherOs;
                device.OperatingSystemName = Language.RapidDiscoveryOrchestrator_OtherOs;
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.InvalidTarget, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.InvalidTarget), device.Source));
                onUpdate(device);
                _trace.Error(ex.Message);
                throw;
            }
            catch (OperationCanceledException)
            {
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Cancelled, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Cancelled), device.Source));
                onUpdate(device);
                throw;
            }
            catch (Exception ex)
            {
                _trace.Error("Failed Connecting to WMI device " + device.IpAddress, ex);
                device.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.ConnectionError, ex.Message);
                onUpdate(device);
                _trace.Error(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Lists each distinct display text across all status entries; texts that come out equal
        /// are listed once.
        /// </summary>
        public IEnumerable<string> GetValidStatuses()
        {
            return StatusDictionary.Select(s => s.Value).Distinct();
        }

        private ConcurrentDictionary<(string source, RapidDiscoveryScanStatus status), string> StatusDictionary
        {
            get
            {
                // Built lazily on first use under a lock, so no caller sees it partly filled.
                lock (_statusesDictionary)
                {
                    // A non-empty dictionary is treated as fully built. That holds because entries
                    // are only added below while this lock is held.
                    if (_statusesDictionary.Any())
                    {
                        return _statusesDictionary;
                    }

                    // Statuses not tied to a source, stored under a null source with unformatted
                    // text.
                    var none = new List<RapidDiscoveryScanStatus>()
                    {
                        RapidDiscoveryScanStatus.New, RapidDiscoveryScanStatus.ValidHost,
                        RapidDiscoveryScanStatus.InvalidHost, RapidDiscoveryScanStatus.DnsLookupFailed
                    };

                    var sourceStatuses = new List<RapidDiscoveryScanStatus>()
                    {
                        RapidDiscoveryScanStatus.Success, RapidDiscoveryScanStatus.PartialSuccess, RapidDiscoveryScanStatus.ConnectionError,
                        RapidDiscoveryScanStatus.Unauthorized, RapidDiscoveryScanStatus.InvalidProtocol, RapidDiscoveryScanStatus.InvalidTarget,
                        RapidDiscoveryScanStatus.ProtocolError, RapidDiscoveryScanStatus.Timeout, RapidDiscoveryScanStatus.Cancelled,
                    };

                    foreach (var status in none)
                    {
                        _statusesDictionary[(null, status)] = RapidDiscoveryScanStatusHelper.GetStatusText(status);
                    }

                    // Each sourced status gets one WMI and one SSH entry formatted with that
                    // label, giving 9 × 2 = 18 entries plus the 4 above, 22 in all.
                    foreach (var status in sourceStatuses)
                    {
                        _statusesDictionary[(WmiConst, status)] = string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(status), WmiConst);
                        _statusesDictionary[(SshConst, status)] = string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(status), SshConst);
                    }

                    return _statusesDictionary;
                }
            }
        }

        /// <summary>
        /// True when the device's status text, formatted with its source, equals state exactly
        /// (ordinal, case-sensitive). The texts GetValidStatuses lists are built the same way.
        /// </summary>
        public bool Comparision(RapidDiscoveryDevice device, string state)
        {
            return string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(device.Status.Status), device.Source) == state;
        }

        /// <summary>
        /// Builds the work queue for a scan, stamping each device with the source and Queued status
        /// and reporting it.
        /// </summary>
        private static BlockingCollection<RapidDiscoveryDevice> BuildDevicesConcurrentCollection(IEnumerable<RapidDiscoveryDevice> devices, string source, Action<RapidDiscoveryDevice> onUpdate)
        {
            var devicesConcurrent = new BlockingCollection<RapidDiscoveryDevice>();

            foreach (var rapidDiscoveryDevice in devices)
            {
                devicesConcurrent.Add(rapidDiscoveryDevice);
                rapidDiscoveryDevice.Source = source;
                rapidDiscoveryDevice.Status = new RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus.Queued, string.Format(RapidDiscoveryScanStatusHelper.GetStatusText(RapidDiscoveryScanStatus.Queued), rapidDiscoveryDevice.Source));
                onUpdate(rapidDiscoveryDevice);
            }

            // Completing the queue lets consuming workers stop once it is drained instead of
            // waiting for more items.
            devicesConcurrent.CompleteAdding();
            return devicesConcurrent;
        }
    }
}
