/*
 * Defines the orchestrator's workflow on top of credential and credential-group management. It
 * covers reading, filtering and removing the held device list, and importing and exporting that
 * list through JSON files. It also covers discovering devices from a network mask or a directory,
 * scanning targets over SSH, WMI or vCenter with chosen credential groups, and committing results
 * to a manifest consumer. The long-running operations are asynchronous, report through IProgress
 * and accept a CancellationToken.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Models;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.RapidDiscovery.Orchestrator.Contracts
{
    /// <summary>
    /// Represents the orchestrator running the Rapid Discovery engine.
    /// </summary>
    public interface IRapidDiscoveryOrchestrator :
        ICredentialGroupsManager,
        ICredentialManager
    {
        IEnumerable<RapidDiscoveryDevice> GetDevices();

        /// <summary>
        /// Returns only the devices that satisfy the given tree of conditions and nested groups.
        /// </summary>
        IEnumerable<RapidDiscoveryDevice> GetDevices(RapidDiscoveryFilter filter);

        RapidDiscoveryDevice GetDevice(string deviceId);

        void RemoveDevices(IEnumerable<string> deviceIds);

        Task ExportDevices(string jsonFilename);

        /// <summary>
        /// Import and both discovery methods hand back their devices as a List, which callers can
        /// inspect before approval.
        /// </summary>
        Task<List<RapidDiscoveryDevice>> ImportDevices(
            string jsonFilename,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        Task<List<RapidDiscoveryDevice>> DoNetworkDiscovery(
            IPAddress[] dnsServers,
            string networkMask,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        Task<List<RapidDiscoveryDevice>> DoActiveDirectoryDiscovery(
            ActiveDirectoryScanOptions adScanOptions,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes the devices approved from a discovery result and returns an unsigned count as the
        /// task result.
        /// </summary>
        Task<uint> ProcessDiscoveryScanResult(
            IEnumerable<RapidDiscoveryDevice> approvedDevices,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        /// <summary>
        /// The callback takes a RapidDiscoveryDevice, separate from the RapidDiscoveryScanResult
        /// the task returns. The WMI and vCenter scans below share this exact parameter shape.
        /// </summary>
        Task<RapidDiscoveryScanResult> DoSshScan(
            IEnumerable<string> targets,
            IEnumerable<Guid> credentialGroups,
            Action<RapidDiscoveryDevice> onDeviceUpdateAction,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        Task<RapidDiscoveryScanResult> DoWmiScan(
            IEnumerable<string> targets,
            IEnumerable<Guid> credentialGroups,
            Action<RapidDiscoveryDevice> onDeviceUpdateAction,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        Task<RapidDiscoveryScanResult> DoVCenterScan(
            IEnumerable<string> targets,
            IEnumerable<Guid> credentialGroups,
            Action<RapidDiscoveryDevice> onDeviceUpdateAction,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        /// <summary>
        /// Pushes results to the given IManifestConsumer, with progress and cancellation like the
        /// other long-running calls.
        /// </summary>
        Task Commit(
            IManifestConsumer consumer,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);

        /// <summary>
        /// GetValidStatuses and Comparision work with status strings rather than the status enum,
        /// so callers pass a device's state as text.
        /// </summary>
        IEnumerable<string> GetValidStatuses();

        bool Comparision(RapidDiscoveryDevice device, string state);

        Task<IEnumerable<string>> GetActiveDirectoryOrganizationalUnits(
            ActiveDirectoryScanOptions options,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);
    }
}
