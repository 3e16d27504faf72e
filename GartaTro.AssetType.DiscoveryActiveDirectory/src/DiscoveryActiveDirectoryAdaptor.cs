using GartaTro.AssetType.DiscoveryActiveDirectory.Common;
using GartaTro.AssetType.DiscoveryActiveDirectory.Contracts;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.DiscoveryActiveDirectory
{
    // Declares two gather and query types matching the overload pairs below: "inventory" takes no
    // options and covers the whole domain, while "ou-inventory" takes a sequence of unit strings.
    // Both return ComputerRecord sequences.
    [GartaTro.Collector.Next.Common.AdaptorConfig(
        "DISCOVERYACTIVEDIRECTORY", // upper case abbreviation for the ADAPTOR type, (no spaces allowed)
        "GartaTro.AssetType.DiscoveryActiveDirectory", // Name of the assembly
        "GartaTro Collector asset type collector implementation for DiscoveryActiveDirectory", // description of the Adaptor
        AdaptorFlag.UsesUsernameAndPassword,
        null,
        @"{'ConfigClass':'GartaTro.AssetType.DiscoveryActiveDirectory.Common.ActiveDirectoryConfiguration, GartaTro.AssetType.DiscoveryActiveDirectory, Version=1.0.0.0', 
                       'GatherTypes':[{'GatherType':'inventory', 'OptionsClass': null},
                                      {'GatherType':'ou-inventory', 'OptionsClass': 'System.Collections.Generic.IEnumerable`1[[System.String, mscorlib, Version=4.0.0.0 ]]'}],
                        'QueryTypes':[{'QueryType':'inventory', 
                                       'OptionsClass': null, 
                                       'ResultClass': 'System.Collections.Generic.IEnumerable`1[[GartaTro.AssetType.DiscoveryActiveDirectory.ComputerRecord, GartaTro.AssetType.DiscoveryActiveDirectory, Version=1.0.0.0]]' },
                                      {'QueryType':'ou-inventory', 
                                       'OptionsClass': 'System.Collections.Generic.IEnumerable`1[[System.String, mscorlib, Version=4.0.0.0 ]]', 
                                       'ResultClass': 'System.Collections.Generic.IEnumerable`1[[GartaTro.AssetType.DiscoveryActiveDirectory.ComputerRecord, GartaTro.AssetType.DiscoveryActiveDirectory, Version=1.0.0.0]]' }]}")]
    public class DiscoveryActiveDirectoryAdaptor
        : AssetAdaptorBase
    {
        ///<summary>
        /// The adaptor should be initialized with the Asset type information, taken from the Config method.
        /// This will ensure the collector's configuration information sets up the adaptor with the proper
        /// interfact to the adaptor.
        /// </summary>
        public DiscoveryActiveDirectoryAdaptor(Collector.Next.Interfaces.IAssetTypeInformation assetType, Contracts.IActiveDirectoryDataProvider dataProvider, ActiveDirectoryConfiguration config)
            : base(assetType)
        {
            // A null config falls back to defaults, so later reads of Configuration need no null
            // checks.
            Configuration = config ?? new ActiveDirectoryConfiguration();
            // May be null here. In that case InitializationCallback creates the provider after the
            // domain path is resolved.
            _dataProvider = dataProvider;

            // this property is the target folder for the collected data.
            TargetFolder = "Collection";

            Trace.Debug("New instance of DiscoveryActiveDirectoryAdaptor created.");
        }

        public DiscoveryActiveDirectoryAdaptor(Collector.Next.Interfaces.IAssetTypeInformation assetType, ActiveDirectoryConfiguration config)
            : this(assetType, null, config)
        {}

        private Contracts.IActiveDirectoryDataProvider _dataProvider;
        private ActiveDirectoryInformation _assetInfo;
        

        private ActiveDirectoryConfiguration Configuration { get; }

        protected override async Task<JObject> InitializationCallback(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            progress?.Report((ProgressDetails)1d); // start

            // look up dp in srv lookup for the specified domain path (adPath by itself)
            Configuration.AdPath = await DiscoveryActiveDirectoryDataProvider.ResolveAdPathAsync(Configuration.AdPath, Configuration.DnsServers, progress, cancellationToken);

            // The provider is built only after AdPath has been resolved, so it works against the
            // resolved path. An injected provider is kept unchanged.
            if (_dataProvider == null)
                _dataProvider = new DiscoveryActiveDirectoryDataProvider(Trace, Configuration);

            // InputAdPath is the resolved configured path and DomainRootADsPath is whatever the
            // provider reports, so the two can differ.
            _assetInfo = new ActiveDirectoryInformation
            {
                InputAdPath = Configuration?.AdPath,
                DomainRootADsPath = _dataProvider.AdPath,
            };

            if (Configuration.GetOrganizationalUnitsOnConnect)
            {
                // The unit lookup is synchronous. Task.Run keeps it off the caller's thread, and
                // the token is also handed to the provider so a running lookup can stop.
                _assetInfo.OrganizationalUnits = await Task.Run(() =>
                {
                    return _dataProvider.GetOrganizationalUnits(cancellationToken);
                }, cancellationToken);

            }


            // Reached only on success. A failure in resolution or lookup leaves progress at 1 and
            // propagates the exception.
            progress?.Report((ProgressDetails)100d);

            return JObject.FromObject( _assetInfo );

        }


        #region Implement GatherAsync
        public async override Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // store the retrieved data in the manifest to be passed to the consumer process and onto the assessment
            // Build a manifest entry that contains the computer inventory, in a temp file.
            var inventoryManifestEntry = await MakeManifestEntry<TempFile>("Inventory.json",
                JToken.FromObject(await QueryAsync(progress, cancellationToken)));

            await consumer.Add(inventoryManifestEntry, cancellationToken);

        }
        #endregion

        // _dataProvider is set only by injection or by InitializationCallback. Without either,
        // this call throws a NullReferenceException.
        public Task<IEnumerable<ComputerRecord>> QueryAsync(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            return _dataProvider.FindAllComputers(progressReport, cancellationToken);
        }

        // Writes the same "Inventory.json" entry name as the whole-domain gather. Only the scope
        // differs, and the unit list is passed through as given.
        public async Task GatherAsync(IEnumerable<string> ous, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // store the retrieved data in the manifest to be passed to the consumer process and onto the assessment
            // Build a manifest entry that contains the computer inventory, in a temp file.
            var inventoryManifestEntry = await MakeManifestEntry<TempFile>("Inventory.json",
                JToken.FromObject(await QueryAsync(ous, progress, cancellationToken)));

            await consumer.Add(inventoryManifestEntry, cancellationToken);
        }

        public Task<IEnumerable<ComputerRecord>> QueryAsync(IEnumerable<string> ous, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            return _dataProvider.FindAllComputersInOUsAsync(ous, progressReport, cancellationToken);
        }
    }
}
