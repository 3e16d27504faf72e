/*
 * Checks arguments and hands work to one of two collaborators. Local and WMI servers, plus
 * clearing temporary data, go to the server model. Discovery goes to a target model that the
 * factory picks from the credential's communication protocol. GetServerFilter turns a loose
 * name-to-value dictionary into a filter object for that protocol, and Discover can then take that
 * filter. The class holds no state beyond the two injected dependencies, so its calls can come in
 * any order.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Impl;
using GartaTro.SyvoVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Controllers.Impl
{
    /// <summary>
    /// Checks arguments before servers are added through the server model.
    /// </summary>
    public class ServerController : IServerController
    {
        private readonly IServerModel _serverModel;
        /// <summary>
        /// A target model is fetched anew from this factory on every Discover call, keyed by
        /// protocol; nothing is cached here.
        /// </summary>
        private readonly ITargetModelFactory _targetModelFactory;

        public ServerController(IServerModel serverModel, ITargetModelFactory targetModelFactory)
        {
            _serverModel = serverModel;
            _targetModelFactory = targetModelFactory;
        }

        /// <summary>
        /// localhostServerAddress is optional and is passed on as given, including null.
        /// </summary>
        public async Task<Server> AddLocalServer(CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, string localhostServerAddress = null)
        {
            return await _serverModel.AddLocalServer(cancellationToken, progressReport, localhostServerAddress);
        }

        public async Task<Server> AddWmiServer(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentOutOfRangeException(nameof(username), username, "Username must be provided.");
            }

            // A null or empty SecureString is rejected; its contents are never read here.
            if (password == null || password.Length <= 0)
            {
                throw new ArgumentException("Password must be provided", nameof(password));
            }

            return await _serverModel.AddWmiServer(serverAddress, username, password, cancellationToken, progressReport);
        }

        public async Task ClearTemporaryData(CancellationToken cancellationToken)
        {
            await _serverModel.ClearTemporaryData(cancellationToken);
        }

        /// <summary>
        /// The address may be null only for the local system (a WMI credential without user name).
        /// </summary>
        public async Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport, IServerFilter filter = null)
        {
            if (remoteCredential == null) throw new ArgumentNullException(nameof(remoteCredential));

            // A WMI credential counts as the local system when its first credential has a null
            // Username, or when Credentials is null or empty, since the null-propagating chain
            // then yields null. An SSH credential with a null username does not qualify.
            var isLocalSystem = remoteCredential.CommunicationProtocol == CommunicationProtocol.Wmi && remoteCredential.Credentials?.FirstOrDefault()?.Username == null;
            // Only non-local targets need an address; for the local system a null or blank address
            // passes through to the target model unchanged.
            if (string.IsNullOrWhiteSpace(serverAddress) && !isLocalSystem)
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            return await _targetModelFactory.GetTargetModel(remoteCredential.CommunicationProtocol).Discover(serverAddress, remoteCredential, filter, cancellationToken, progressReport);
        }

        /// <summary>
        /// vCenter values: "VCenterInstanceUuid", "HostSystemManagedObjectIds" and
        /// "DatastoreManagedObjectIds" (string arrays), "CaptureGuestVmPerformance"; Active
        /// Directory: "ServersOnly". A missing value keeps the filter's default.
        /// </summary>
        public IServerFilter GetServerFilter(IRemoteCredential remoteCredential, Dictionary<string, object> filterData)
        {
            if (remoteCredential == null) throw new ArgumentNullException(nameof(remoteCredential));
            // Replacing a null dictionary with an empty one lets every lookup below fall back to
            // its type's default.
            filterData ??= new Dictionary<string, object>();

            // A missing key, or a value of another type, yields default(T). For example,
            // "ServersOnly" stored as the string "true" gives false, and an int[] under
            // "HostSystemManagedObjectIds" gives null.
            T Value<T>(string name) => filterData.TryGetValue(name, out var value) && value is T typedValue ? typedValue : default;

            switch (remoteCredential.CommunicationProtocol)
            {
                // ApiMetricService credentials get a vCenter filter; missing arrays stay null and
                // CaptureGuestVmPerformance defaults to false.
                case CommunicationProtocol.ApiMetricService:
                    return new VCenterServerFilter
                    {
                        VCenterInstanceUuid = Value<string>("VCenterInstanceUuid"),
                        HostSystemManagedObjectIds = Value<string[]>("HostSystemManagedObjectIds"),
                        DatastoreManagedObjectIds = Value<string[]>("DatastoreManagedObjectIds"),
                        CaptureGuestVmPerformance = Value<bool>("CaptureGuestVmPerformance")
                    };
                case CommunicationProtocol.ActiveDirectory:
                    return new ActiveDirectoryServerFilter { ServersOnly = Value<bool>("ServersOnly") };
                default:
                    // Every other protocol, WMI included, has no filter type, so asking for one
                    // throws.
                    throw new ArgumentOutOfRangeException(nameof(remoteCredential), remoteCredential.CommunicationProtocol, "No server filter exists for this protocol.");
            }
        }
    }
}
