/*
 * Used by RapidDiscoveryOrchestrator.DoNetworkDiscovery: sweeps every address of
 * DiscoveryNetworkSweepOptions.Range. Each address is pinged; an answering host is probed on the
 * TCP port of each protocol in order, and the name of the first port that accepts becomes its
 * AssetType. Host names come from reverse DNS through the given servers. The MAC address and its
 * vendor come from ARP, which only Windows offers; elsewhere they stay empty. Hosts that did not
 * answer (invalid hosts) and hosts with no open protocol port (invalid targets) are listed only
 * when the options ask for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.DiscoveryNetworkSweep.Common;
using GartaTro.AssetType.DiscoveryNetworkSweep.Configuration;
using GartaTro.AssetType.DiscoveryNetworkSweep.Models;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.DiscoveryNetworkSweep
{
    [AdaptorConfig(
        "DISCOVERYNETWORKSWEEP",
        "GartaTro.AssetType.DiscoveryNetworkSweep",
        "GartaTro Collector asset type collector implementation for DiscoveryNetworkSweep",
        AdaptorFlag.Default,
        null,
        @"{'ConfigClass':'GartaTro.AssetType.DiscoveryNetworkSweep.Configuration.DiscoveryNetworkSweepConfig, GartaTro.AssetType.DiscoveryNetworkSweep',
           'GatherTypes':[{'GatherType':'inventory', 'OptionsClass':'GartaTro.AssetType.DiscoveryNetworkSweep.Common.DiscoveryNetworkSweepOptions, GartaTro.AssetType.DiscoveryNetworkSweep'}],
           'QueryTypes':[{'QueryType':'inventory',
                          'OptionsClass':'GartaTro.AssetType.DiscoveryNetworkSweep.Common.DiscoveryNetworkSweepOptions, GartaTro.AssetType.DiscoveryNetworkSweep',
                          'ResultClass':'System.Collections.Generic.IEnumerable`1[[GartaTro.AssetType.DiscoveryNetworkSweep.Models.DiscoverData, GartaTro.AssetType.DiscoveryNetworkSweep]]'}]}")]
    public class DiscoveryNetworkSweepAdaptor : AssetAdaptorBase
    {
        private const int PingTimeoutMilliseconds = 1000;
        private const int PortProbeTimeoutMilliseconds = 1000;

        public DiscoveryNetworkSweepAdaptor(IAssetTypeInformation assetType, DiscoveryNetworkSweepConfig config)
            : base(assetType)
        {
            Configuration = config ?? new DiscoveryNetworkSweepConfig();
            TargetFolder = "Collection";
        }

        private DiscoveryNetworkSweepConfig Configuration { get; }

        public async Task GatherAsync(DiscoveryNetworkSweepOptions options, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var inventoryManifestEntry = await MakeManifestEntry<TempFile>("Inventory.json",
                JToken.FromObject(await QueryAsync(options, progress, cancellationToken), new JsonSerializer { Converters = { new IpAddressConverter() } }));

            await consumer.Add(inventoryManifestEntry, cancellationToken);
        }

        public async Task<IEnumerable<DiscoverData>> QueryAsync(DiscoveryNetworkSweepOptions options, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Enforce.NotNull(options, nameof(options));
            if (!IpAddressRange.TryParse(options.Range, out var addresses))
                throw new ArgumentException($"'{options.Range}' is not an address, range or subnet", nameof(options));

            var handler = new StepProgressHandler(progress, 3, Trace);
            Trace.Info($"Sweeping {addresses.Count} addresses of {options.Range}");

            handler.NextStep("Ping");
            var results = await Task.WhenAll(addresses.Select(address => PingAsync(address, cancellationToken)));
            var answering = results.Where(result => result.IpStatus == IPStatus.Success).ToArray();

            handler.NextStep("Protocols");
            await Task.WhenAll(answering.Select(result => ProbeProtocolsAsync(result, options.Protocols, cancellationToken)));
            foreach (var result in answering)
                LookupArp(result);

            if (options.DoHostnameLookup && answering.Any())
            {
                var names = await NetworkTools.Resolve(answering.Select(result => ((object)result, result.IpAddress)), options.DnsServers,
                    handler.NextStepProgress(), cancellationToken);
                foreach (var name in names)
                {
                    if (name.ErrorMessage != null)
                        Trace.Debug($"Reverse lookup of {((DiscoverData)name.RefObject).IpAddress} failed: {name.ErrorMessage}");
                    ((DiscoverData)name.RefObject).Hostname = name.Hostname;
                }
            }

            handler.Complete();
            return results
                .Where(result => options.IncludeInvalidHosts || result.IpStatus == IPStatus.Success)
                .Where(result => options.IncludeInvalidTargets || result.AssetType != null)
                .ToList();
        }

        private async Task<DiscoverData> PingAsync(IPAddress address, CancellationToken cancellationToken)
        {
            var result = new DiscoverData { IpAddress = address };
            try
            {
                using (var ping = new Ping())
                {
                    var reply = await ping.SendPingAsync(address, TimeSpan.FromMilliseconds(PingTimeoutMilliseconds), cancellationToken: cancellationToken);
                    result.IpStatus = reply.Status;
                    if (reply.Status == IPStatus.Success)
                    {
                        result.PingTime = reply.RoundtripTime;
                        result.Ttl = reply.Options?.Ttl ?? -1;
                    }
                    else
                    {
                        result.IpStatusMessage = $"Ping failed {reply.Status}";
                    }
                }
            }
            catch (PingException ex)
            {
                result.IpStatusMessage = ex.InnerException?.Message ?? ex.Message;
            }
            return result;
        }

        private async Task ProbeProtocolsAsync(DiscoverData result, KeyValuePair<string, ushort>[] protocols, CancellationToken cancellationToken)
        {
            foreach (var protocol in protocols ?? Array.Empty<KeyValuePair<string, ushort>>())
            {
                using (var client = new TcpClient(result.IpAddress.AddressFamily))
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeout.CancelAfter(PortProbeTimeoutMilliseconds);
                    try
                    {
                        await client.ConnectAsync(result.IpAddress, protocol.Value, timeout.Token);
                        result.AssetType = protocol.Key;
                        return;
                    }
                    catch (Exception ex) when (ex is SocketException || (ex is OperationCanceledException && !cancellationToken.IsCancellationRequested))
                    {
                        Trace.Debug($"{result.IpAddress}:{protocol.Value} ({protocol.Key}) did not accept: {ex.Message}");
                    }
                }
            }
        }

        private void LookupArp(DiscoverData result)
        {
            // SendARP (iphlpapi.dll) and so the MAC address and vendor exist on Windows only.
            if (!OperatingSystem.IsWindows())
                return;
            try
            {
                var mac = NetworkTools.GetMac(result.IpAddress);
                if (mac == null || Equals(mac, PhysicalAddress.None))
                    return;
                result.MACAddressString = mac.ToString();
                result.Vendor = OuiLookup.LookupVendor(mac);
            }
            catch (Exception ex)
            {
                Trace.Debug($"ARP lookup of {result.IpAddress} failed: {ex.Message}");
            }
        }
    }
}
