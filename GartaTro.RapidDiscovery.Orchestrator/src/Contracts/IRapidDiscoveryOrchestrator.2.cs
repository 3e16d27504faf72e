/*
 * Contract for a device discovery service that also manages credentials and credential groups
 * through its inherited interfaces. Devices are found by network or Active Directory discovery or
 * read from a JSON import. They can then be listed, filtered, removed or exported. SSH and WMI
 * scans run against target strings using credential group ids. Commit hands results to a manifest
 * consumer. The long-running operations are asynchronous and take an IProgress reporter and a
 * CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Threading;

using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common;
using GartaTro.Collector.Injector.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;

using GartaTro.RapidDiscovery.Orchestrator.Common;

namespace GartaTro.RapidDiscovery.Orchestrator.Contracts
{
    public interface IRapidDiscoveryOrchestrator
        : ICredentialGroupsManager,
        ICredentialManager
    {
        IEnumerable<RapidDiscoveryDevice> GetDevices();
        /// <summary>
        /// The filter's fields, conditions and logical operands come from the Common enums; see
        /// ILambdaBuilder for turning a filter into a predicate.
        /// </summary>
        IEnumerable<RapidDiscoveryDevice> GetDevices(RapidDiscoveryFilter filter);
        RapidDiscoveryDevice GetDevice(String deviceId);


        void RemoveDevices(IEnumerable<String> deviceIds);


        Task ExportDevices(String jsonFilename);
        /// <summary>
        /// Import, network discovery and Active Directory discovery each complete with a UInt32
        /// rather than the devices themselves; the devices are read afterwards through GetDevices.
        /// </summary>
        Task<UInt32> ImportDevices(String jsonFilename, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);


        Task<UInt32> DoNetworkDiscovery(IPAddress[] dnsServers, String networkMask, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
        Task<UInt32> DoActiveDirectoryDiscovery(ActiveDirectoryScanOptions adScanOptions, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);


        /// <summary>
        /// Besides progress reporting, the caller receives individual RapidDiscoveryDevice
        /// instances through the Action callback while the scan runs.
        /// </summary>
        Task<RapidDiscoveryScanResult> DoSshScan(IEnumerable<String> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
        Task<RapidDiscoveryScanResult> DoWmiScan(IEnumerable<String> targets, IEnumerable<Guid> credentialGroups, Action<RapidDiscoveryDevice> onDeviceUpdateAction, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);


        Task Commit(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);


        IEnumerable<String> GetValidStatuses();
        /// <summary>
        /// Takes a status as a string, so the values to pass are the ones GetValidStatuses returns.
        /// </summary>
        bool Comparision(RapidDiscoveryDevice device, String state);

        Task<IEnumerable<String>> GetActiveDirectoryOrganizationalUnits(ActiveDirectoryScanOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
