using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.DiscoveryActiveDirectory;
using GartaTro.AssetType.DiscoveryActiveDirectory.Common;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Impl;

namespace GartaTro.SyvoVel.Models.Impl
{
    /// <summary>
    /// Active Directory scan: the computers under an LDAP path become candidate servers, named by
    /// their DNS host name (or computer name), to be added over WMI afterwards. Needs the Windows
    /// directory services.
    /// </summary>
    public class ActiveDirectoryTargetModel : ITargetModel
    {
        private readonly ITrace _logger;

        public ActiveDirectoryTargetModel(ITrace logger)
        {
            _logger = logger;
        }

        public async Task<List<Server>> Discover(string serverAddress, IRemoteCredential remoteCredential, IServerFilter filter, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            var credential = remoteCredential.Credentials?.FirstOrDefault();
            var serversOnly = (filter as ActiveDirectoryServerFilter)?.ServersOnly ?? false;
            var dataProvider = new DiscoveryActiveDirectoryDataProvider(_logger, new ActiveDirectoryConfiguration
            {
                AdPath = serverAddress,
                Username = credential?.Username,
                Password = credential?.Password,
                OperatingSystemFilter = serversOnly ? ActiveDirectoryOsFilter.Server : ActiveDirectoryOsFilter.All,
                GetOrganizationalUnitsOnConnect = false
            });

            var computers = await dataProvider.FindAllComputers(progressReport, cancellationToken);

            return computers
                .Where(computer => !string.IsNullOrWhiteSpace(computer.DnsHostname) || !string.IsNullOrWhiteSpace(computer.ComputerName))
                .Select(computer =>
                {
                    var hostname = string.IsNullOrWhiteSpace(computer.DnsHostname) ? computer.ComputerName : computer.DnsHostname;
                    return new Server
                    {
                        Name = hostname,
                        ServerAddress = hostname,
                        OperatingSystem = computer.OperatingSystem,
                        Domain = dataProvider.AdDomain,
                        CommunicationProtocol = CommunicationProtocol.ActiveDirectory,
                        Disks = new List<Disk>(),
                        RemoteCredential = remoteCredential,
                        ServerAttributes = new Dictionary<string, string>()
                    };
                })
                .ToList();
        }
    }
}
