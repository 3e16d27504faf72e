/*
 * Connects the collector to one vCenter server and turns its inventory into a single JSON manifest
 * entry. The constructor builds a dependency-injection container and resolves one controller per
 * inventory kind. InitializationCallback logs in, unless the gather type is networkScan, and
 * stores the session in a field that later steps share. GatherAsync calls QueryAsync, which either
 * probes only the about info without a session or walks seven collection steps in a fixed order
 * over that session. Both query paths start from Information converted to VCenterInformation.
 * Dispose logs the session out and then tears down the container, so it must come after any use of
 * the controllers.
 */
using GartaTro.AssetType.vSphere.Config;
using GartaTro.AssetType.vSphere.Exceptions;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using GartaTro.vSphere.Client.Controllers;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Datacenter = GartaTro.vSphere.Client.DomainObjects.Datacenter;
using VSphereException = GartaTro.AssetType.vSphere.Exceptions.VSphereException;

namespace GartaTro.AssetType.vSphere {
    /// <summary>
    /// Registers the adaptor under the VSPHERE key. The JSON names the config class and declares
    /// both gather types with no options class, matching the constants in VSphereGatherType.
    /// </summary>
    [AdaptorConfig(
        "VSPHERE",
        "vSphere",
        "GartaTro Collector asset type collector implementation for vSphere",
        default(AdaptorFlag),
        null,
        @"{
            'ConfigClass': 'GartaTro.AssetType.vSphere.Config.VSphereConfig, GartaTro.AssetType.vSphere, Version=1.0.0.0', 
            'GatherTypes':[
                { 'GatherType':'config', 'OptionsClass': null },
                {
                    'GatherType': 'networkScan',
                    'OptionsClass': null
                }
            ]
        }"
    )]
    public sealed class VSphereAdaptor : AssetAdaptorBase, IDisposable {

        private readonly VSphereConfig _config;
        private readonly IClientSessionController _clientSessionController;
        /// <summary>
        /// Owns the controllers resolved from it; Dispose releases it after logging out.
        /// </summary>
        private readonly ServiceProvider _serviceProvider;
        /// <summary>
        /// The only field that changes after construction: InitializationCallback sets it through
        /// login, and every collection step and Dispose read it. It stays unset for networkScan.
        /// </summary>
        private IClientSession _clientSession;
        private readonly IServiceContentController _serviceContentController;
        private readonly IDatacenterController _datacenterController;
        private readonly IClusterComputeResourceController _clusterComputeResourceController;
        private readonly IHostSystemController _hostSystemController;
        private readonly IVirtualMachineController _virtualMachineController;
        private readonly IDatastoreController _datastoreController;
        private readonly IFolderController _folderController;

        /// <summary>
        /// Passing null makes the other constructor build its own registrations from the config.
        /// </summary>
        public VSphereAdaptor(
            IAssetTypeInformation assetType,
            VSphereConfig config)
            : this(
                  assetType,
                  config,
                  null) {
        }

        /// <summary>
        /// A caller-supplied serviceCollection is used as is, so it must already register all eight
        /// controller interfaces resolved below. Otherwise a new collection is filled with the
        /// vSphere client registrations, which receive IgnoreServerCertificateErrors.
        /// </summary>
        public VSphereAdaptor(
            IAssetTypeInformation assetType,
            VSphereConfig config,
            IServiceCollection serviceCollection)
            : base(
                  assetType,
                  null) {

            Enforce.NotNull(config, nameof(config));
            _config = config;

            // The address is checked here, before any container is built.
            Enforce.NotNullOrEmpty(_config.ServerAddress, nameof(_config.ServerAddress));

            if (serviceCollection == null) {
                serviceCollection = new ServiceCollection();
                serviceCollection.AddVSphereClientDependencies(config.IgnoreServerCertificateErrors);
            }

            // Passing true turns on scope validation, so resolving a scoped service from the root
            // provider throws instead of quietly behaving as a singleton.
            _serviceProvider = serviceCollection.BuildServiceProvider(true);

            // Each controller is resolved once and checked at once, so a missing registration
            // fails construction with a message naming its interface, not later during a gather.
            _clientSessionController = _serviceProvider.GetService<IClientSessionController>();
            Enforce.NotNull(_clientSessionController, "'IClientSessionController' type not registered");

            _serviceContentController = _serviceProvider.GetService<IServiceContentController>();
            Enforce.NotNull(_serviceContentController, "'IServiceContentController' type not registered");

            _datacenterController = _serviceProvider.GetService<IDatacenterController>();
            Enforce.NotNull(_datacenterController, "'IDatacenterController' type not registered");

            _clusterComputeResourceController = _serviceProvider.GetService<IClusterComputeResourceController>();
            Enforce.NotNull(_clusterComputeResourceController, "'IClusterComputeResourceController' type not registered");

            _datastoreController = _serviceProvider.GetService<IDatastoreController>();
            Enforce.NotNull(_datastoreController, "'IDatastoreController' type not registered");

            _hostSystemController = _serviceProvider.GetService<IHostSystemController>();
            Enforce.NotNull(_hostSystemController, "'IHostSystemController' type not registered");

            _virtualMachineController = _serviceProvider.GetService<IVirtualMachineController>();
            Enforce.NotNull(_virtualMachineController, "'IVirtualMachineController' type not registered");

            _folderController = _serviceProvider.GetService<IFolderController>();
            Enforce.NotNull(_folderController, "'IFolderController' type not registered");

            TargetFolder = "Collection";

            Trace.Debug("New instance of vSphereAdaptor created.");
        }

        /// <summary>
        /// Returns the server address and user name as JSON, plus the about info when a session was
        /// opened. For networkScan no login happens, and the about info stays null here.
        /// </summary>
        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {

            Trace.Debug("Initializing vSphere Adaptor...");

            var result = new VCenterInformation {
                ServerAddress = _config.ServerAddress,
                Username = _config.Username
            };

            try {

                // A network scan needs no credentials, so the login and the session-based about
                // info are both skipped.
                if (_config.GatherType != VSphereGatherType.NetworkScan) {

                    // The login runs on a thread-pool task. The token is only checked before that
                    // task starts and does not stop a login already in progress.
                    await Task.Run(async () => {
                        _clientSession = await _clientSessionController
                            .Login(_config.ServerAddress, _config.Username, _config.Password);
                    }, cancellationToken);

                    // Runs only after the awaited login, so _clientSession is already set.
                    result.ServiceContentAboutInfo = _serviceContentController.GetAboutInfo(_clientSession);
                }
            }
            catch (FaultException<GartaTro.vSphere.Proxy.InvalidLogin> loginException) {
                // A fault carrying InvalidLogin means the server answered but rejected the
                // credentials.
                Trace.Error(loginException.Message, loginException);
                throw new InvalidLoginException(loginException.Message, loginException);
            }
            // WCF on .NET reports a refused connection as a CommunicationException, where .NET Framework gave EndpointNotFoundException.
            catch (CommunicationException serverNotFoundException) when (serverNotFoundException is EndpointNotFoundException || serverNotFoundException.InnerException is System.Net.Http.HttpRequestException { HttpRequestError: System.Net.Http.HttpRequestError.ConnectionError }) {
                // Only a refused connection maps here. Other communication errors fail the filter
                // and reach the general handler below.
                Trace.Error(serverNotFoundException.Message, serverNotFoundException);
                throw new ServerNotFoundException(serverNotFoundException.Message, serverNotFoundException);
            }
            catch (Exception exception) when (exception is not VSphereAuthenticationException) {
                // Every remaining failure is wrapped in one generic login error.
                // VSphereAuthenticationException is excluded by the filter and propagates
                // unchanged.
                VSphereException vSphereException = new VSphereException("Failed to login the vCenter server", exception);
                Trace.Error(vSphereException.Message, vSphereException);
                throw vSphereException;
            }

            Trace.Debug("vSphere Adaptor is initialized.");
            // Progress is reported once, straight at 100 percent, and only if a progress sink was
            // given.
            progress?.Report(new ProgressDetails("Connected.", 100d));

            // At this point the inventory lists are still null, and only the address, user name
            // and possibly the about info are set.
            return JObject.FromObject(result);
        }

        /// <summary>
        /// The configured gather type alone picks the path. networkScan returns early, skipping the
        /// end trace, and every other value collects the full inventory over the session opened
        /// during initialization.
        /// </summary>
        public async Task<VCenterInformation> QueryAsync(
            object options,
            IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken) {

            Trace.Debug("vSphere Adaptor QueryAsync start");

            if (_config.GatherType == VSphereGatherType.NetworkScan) {
                return await GetVCenterAboutInfo(progressReport);
            }

            var result = await CollectVCenterInformation(progressReport, cancellationToken);

            Trace.Debug("vSphere Adaptor QueryAsync end");
            return result;
        }

        /// <summary>
        /// Both declared gather types land here; the connection's GatherType decides, as in QueryAsync.
        /// </summary>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken) {
            // The whole result, lists included, becomes one JSON manifest entry named
            // VCenterInformation.json.
            var result = await QueryAsync(null, progress, cancellationToken);
            await consumer.Add(await MakeManifestEntry<MemoryBlob>("VCenterInformation.json", JObject.FromObject(result)), cancellationToken);
        }

        public void Dispose() {
            // Logout comes first because the session controller belongs to the container disposed
            // on the next line.
            _clientSessionController.Logout(_clientSession);
            _serviceProvider.Dispose();
        }

        /// <summary>
        /// Probes the about info by server address alone, with no session. Any failure is traced at
        /// debug level and swallowed, so the result keeps whatever Information held and the scan
        /// still succeeds.
        /// </summary>
        private async Task<VCenterInformation> GetVCenterAboutInfo(IProgress<IProgressDetails> progressReport) {

            // If the conversion gives null, the result starts empty.
            var result = Information.ToObject<VCenterInformation>() ?? new VCenterInformation();
            // One step in total, matching the single NextStep call below.
            var progress = new StepProgressHandler(progressReport, 1, Trace);

            try {
                progress.NextStep("Starting network scan");

                result.ServiceContentAboutInfo = await _serviceContentController
                    .GetAboutInfo(_config.ServerAddress);
            } catch (Exception) {
                Trace.Debug($"vCenter 'aboutInfo' for '{_config.ServerAddress}' not available during network scan.");
            }

            // Sits outside the try, so the scan is reported complete whether or not the probe
            // succeeded.
            progress.Complete("Network scan complete.");

            return result;
        }

        /// <summary>
        /// Fills the about info and the six inventory lists one controller after another, reusing
        /// the session from InitializationCallback. It therefore relies on that login having
        /// succeeded.
        /// </summary>
        private async Task<VCenterInformation> CollectVCenterInformation(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken) {
            var result = Information.ToObject<VCenterInformation>() ?? new VCenterInformation();
            // The seven steps below must stay in step with this count, or the reported percentages
            // will not reach or will overshoot the total.
            var progress = new StepProgressHandler(progressReport, 7, Trace);

            // All seven calls run in sequence inside one background task. The token is only
            // checked before the task starts, so a started collection runs to the end. An
            // exception in any step stops the remaining steps and propagates out of the await, so
            // Complete is skipped.
            await Task.Run(async () => {
                progress.NextStep("Collecting ServiceContent aboutInfo ...");
                result.ServiceContentAboutInfo = _serviceContentController.GetAboutInfo(_clientSession);

                progress.NextStep("Collecting Datacenter list...");
                result.Datacenters = await _datacenterController
                    .GetList(_clientSession);

                progress.NextStep("Collecting ClusterComputeResource list...");
                result.ClusterComputeResources = await _clusterComputeResourceController
                    .GetList(_clientSession);

                progress.NextStep("Collecting Datastore list...");
                result.Datastores = await _datastoreController
                    .GetList(_clientSession);

                progress.NextStep("Collecting HostSystem list...");
                result.HostSystems = await _hostSystemController
                    .GetList(_clientSession);

                progress.NextStep("Collecting VirtualMachine list...");
                result.VirtualMachines = await _virtualMachineController
                    .GetList(_clientSession);

                progress.NextStep("Collecting Folder list...");
                result.Folders = await _folderController
                    .GetList(_clientSession);

            }, cancellationToken);

            // Reached only when all seven steps finished, which brings the reported progress to
            // its total.
            progress.Complete("VCenter scan complete.");

            return result;
        }
    }
}
