/*
 * Builds one row of the run-progress display for a collection target, starting from a single
 * server and growing as more servers are appended. The constructor takes the display name,
 * protocol, type and pending status from the first server. Later servers only add to the server
 * list and to the server and disk counts, so name, protocol and type always reflect the first
 * server. Protocol mapping throws for anything other than SSH, WinRM and WMI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.SyvoVel.DomainObjects;
using CommunicationProtocol = GartaTro.SyvoVel.DomainObjects.CommunicationProtocol;

namespace SeltaRio.SyvoVel.CollectorRun.Impl
{
    public class TargetViewModel : BaseTargetViewModel
    {
        /// <summary>
        /// Servers grouped under this target, in the order they were added; the first one decides
        /// name, protocol and type.
        /// </summary>
        public List<Server> TargetServers { get; }

        public TargetViewModel(Server server)
        {
            TargetServers = new List<Server> { server };
            string discoveryEndpoint;
            // For WMI servers a "DiscoveryEndpoint" attribute, when present, names the target;
            // other protocols, a null attribute map or a missing key fall back to ServerAddress.
            Name = server.RemoteCredential.CommunicationProtocol == CommunicationProtocol.Wmi
                && server.ServerAttributes != null
                && server.ServerAttributes.TryGetValue("DiscoveryEndpoint", out discoveryEndpoint)
                ? discoveryEndpoint 
                : server.ServerAddress;

            Protocol = GetTargetProtocol(server.RemoteCredential.CommunicationProtocol);
            ServerCount = 1;
            // Own disks plus the cluster's shared disks, with no cluster or no shared list adding
            // 0; for example 2 local and 3 shared gives 5.
            DiskCount = server.Disks.Count()
                + (server.Cluster?.SharedDisks?.Count() ?? 0);
            Type = GetServerType(server);
            Status = DotNetPLog.TargetStatus.PENDING;
        }

        public void AppendTargetServer(Server server)
        {
            TargetServers.Add(server);
            // Only the counts change here; the appended server's protocol and type are not checked
            // against the first server's.
            ServerCount++;
            DiskCount += server.Disks.Count()
                + (server.Cluster?.SharedDisks?.Count() ?? 0);
        }

        private static Enums.TargetType? GetServerType(Server server)
        {
            // Checked first, so a hypervisor that is also flagged virtual is reported as
            // HYPERVISOR.
            if (server.IsHypervisor)
            {
                return Enums.TargetType.HYPERVISOR;
            }

            return server.IsVirtual
                ? Enums.TargetType.VIRTUAL
                : Enums.TargetType.PHYSICAL;
        }

        private static DotNetPLog.TargetProtocol GetTargetProtocol(
            CommunicationProtocol serverCommunicationProtocol
            )
        {
            switch (serverCommunicationProtocol)
            {
                case CommunicationProtocol.Ssh:
                    return DotNetPLog.TargetProtocol.SSH;
                case CommunicationProtocol.Winrm:
                    return DotNetPLog.TargetProtocol.WINRM;
                case CommunicationProtocol.Wmi:
                    return DotNetPLog.TargetProtocol.WMI;
                default:
                    // Any protocol added to the enum but not mapped here makes target creation
                    // throw.
                    throw new InvalidOperationException(
                        "Unhandled communication protocol: " + serverCommunicationProtocol.ToString());
            }
        }
    }
}
