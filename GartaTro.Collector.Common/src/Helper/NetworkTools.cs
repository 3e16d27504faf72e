/*
 * Probes and describes network hosts. It pings batches of addresses at once and, for hosts that
 * answer, reads their hardware address with an ARP request and looks up a vendor. It resolves
 * names to addresses and addresses to names with DnsClient lookup clients built per call, and
 * finds the DNS servers of the local interfaces. Batch methods wrap plain inputs into (tag, value)
 * tuples and start one task per item. They report progress through a StepProgressHandler sized at
 * two steps per item, one when a request starts and one when its continuation runs, then await
 * every task and collect the results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using DnsClient;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Common.Helper
{
    [ExcludeFromCodeCoverage]
    public class NetworkTools
    {
        /// <summary>
        /// Passed to SendPingAsync, so a host that has not replied within one second counts as a
        /// failed ping.
        /// </summary>
        private const int PingTimeoutMilliseconds = 1000;
        /// <summary>
        /// Shared by every lookup client in this class, including the default options below.
        /// </summary>
        private const int DnsLookupTimeoutSeconds = 2;

        /// <summary>
        /// Calls the Windows IP helper library, so GetMac only works on Windows. The call returns 0
        /// on success and writes the number of address bytes it filled back into
        /// physicalAddressLength.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(uint destinationIp, uint sourceIp, byte[] physicalAddress,
            ref int physicalAddressLength);

        /// <summary>
        /// Built once by the property initializer and reused by every client made from it. With
        /// ThrowDnsErrors off, DNS error responses come back as results instead of being raised as
        /// exceptions.
        /// </summary>
        private static LookupClientOptions DefaultDnsLookupClientOptions { get; } = new LookupClientOptions()
        {
            Recursion = false,
            ContinueOnDnsError = true,
            ContinueOnEmptyResponse = false,
            ThrowDnsErrors = false,
            UseTcpOnly = true,
            AutoResolveNameServers = true,
            EnableAuditTrail = true,
            RequestDnsSecRecords = true,
            Retries = 0,
            Timeout = TimeSpan.FromSeconds(DnsLookupTimeoutSeconds)
        };

        public static PhysicalAddress GetMac(IPAddress ip)
        {
            if (ip == null)
                return null;
            var uip = BitConverter.ToUInt32(ip.GetAddressBytes(), 0);
            // Six bytes is an Ethernet hardware address. length tells SendARP how big the buffer
            // is, and SendARP overwrites it with the number of bytes it wrote.
            var addr = new byte[6];
            var length = addr.Length;

            int retVal = SendARP(uip, 0, addr, ref length);
            return retVal == 0 && length != 0 ? new PhysicalAddress(addr) : null;
        }

        /// <summary>
        /// Result for one ping target. Obj carries the caller's tag back unchanged so results can
        /// be matched to inputs, because entries for null addresses are not in input order.
        /// </summary>
        public class IpDetail
        {
            public object Obj { get; set; }
            public IPAddress Ip { get; set; }
            /// <summary>
            /// Set only when the reply status was Success; Mac and Vendor are filled only in that
            /// case.
            /// </summary>
            public bool IsPingSuccess { get; set; }
            public PhysicalAddress Mac { get; set; }

            /// <summary>
            /// Device production ID. Use OuiLookup to get Vendor by Mac address. 
            /// </summary>
            public string Vendor { get; set; }
            /// <summary>
            /// Set only on failure: either the inner exception message of a faulted ping or "Ping
            /// failed" followed by the reply status.
            /// </summary>
            public string ErrorMessage { get; set; }
        }

        public static Task<IpDetail[]> Pinger(IEnumerable<IPAddress> targets, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Every address gets a null tag, so null addresses passed here produce no result at
            // all; only tagged null addresses are kept by the overload below.
            return Pinger(targets.Select(r => (default(object), r)), progress, cancellationToken);
        }

        public static async Task<IpDetail[]> Pinger(
            IEnumerable<(object tag, IPAddress ip)> targets, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Materialised once so the input is enumerated a single time and its count is known
            // for progress.
            var refs = targets.ToArray();
            var pingerProgress = new StepProgressHandler(progress, refs.Count() * 2);
            var tasks = new List<Task<IpDetail>>();

            var nullIps = new List<IpDetail>();

            foreach (var (tag, ip) in refs)
            {
                pingerProgress.NextStep();
                // A null address is not pinged and takes only the first progress step. A tagged
                // one is reported with just Obj set and added after all pinged results; an
                // untagged one is dropped.
                if (ip == null)
                {
                    if (tag != null)
                        nullIps.Add(new IpDetail { Obj = tag });

                    continue;
                }
               
                // A fresh Ping per target lets the pings run concurrently; each instance is
                // disposed in its own continuation once the reply or fault is known.
                var pinger = new Ping();
                var task = pinger
                    .SendPingAsync(ip, PingTimeoutMilliseconds)
                    .ContinueWith(pr =>
                    {
                        pinger.Dispose();
                        pingerProgress.NextStep();
                        // IsFaulted is tested first because reading Result on a faulted task would
                        // throw. Any non-Success status, such as a timeout, lands in this branch
                        // too.
                        if (pr.IsFaulted ||
                            pr.Result == null || pr.Result.Status != IPStatus.Success)
                        {
                            return new IpDetail
                            {
                                Obj = tag, 
                                Ip = ip,
                                ErrorMessage = pr.IsFaulted ? pr.Exception?.InnerException?.Message : $"Ping failed {pr.Result?.Status}"
                            };
                        }
                        else
                        {
                            // The hardware address is read only after a successful reply. The
                            // vendor lookup is skipped when there is no address or it equals
                            // PhysicalAddress.None. PhysicalAddress.ToString gives the bytes as
                            // hex digits without separators.
                            var mac = GetMac(ip);
                            return new IpDetail
                            {
                                Obj = tag,
                                Ip = ip,
                                IsPingSuccess = true,
                                Mac = mac,
                                Vendor = mac == null || Equals(mac, PhysicalAddress.None)
                                    ? null
                                    : OuiLookup.LookupVendor(mac.ToString())
                            };
                        }
                    }, cancellationToken);
                tasks.Add(task);
            }

            // If the token was cancelled before a continuation ran, that continuation task is
            // cancelled and this await throws.
            await Task.WhenAll(tasks);

            // Reading Result is safe here because every task has completed. The order follows the
            // non-null targets, and the null-address entries come after them.
            var result = tasks.Select((r) => r.Result).ToList();
            result.AddRange(nullIps);
            return result.ToArray();
        }

        /// <summary>
        /// Outcome of one lookup. RefObject is the caller's tag, and ErrorMessage is set only on
        /// failure. The constructors that take no address array leave Addresses null.
        /// </summary>
        public class ResolverResult
        {

            public ResolverResult(string host, IPAddress[] ips)
            {
                Hostname = host;
                Addresses = ips;
            }

            public ResolverResult(object referenceObject, string host, IPAddress[] ips)
            {
                RefObject = referenceObject;
                Hostname = host;
                Addresses = ips;
            }


            public ResolverResult(object referenceObject, string host)
            {
                RefObject = referenceObject;
                Hostname = host;
            }

            public ResolverResult( string host)
            {
                Hostname = host;
            }

            public object RefObject { get; }
            public string Hostname { get; }

            public IPAddress[] Addresses { get; }

            public string ErrorMessage { get; set; }
        }



        public static Task<ResolverResult[]> Resolve(IEnumerable<string> hostNames, IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {
            // Passing null as the server list makes the tuple overload turn on
            // AutoResolveNameServers, so the system's name servers are used.
            return Resolve(hostNames, null, progress, cancellation);
        }

        public static async Task<ResolverResult[]> Resolve(IEnumerable<string> hostNames,
            IPAddress[] dnsServers, IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {
            return await Resolve(hostNames.Select((x) => (default(object), x)), dnsServers, progress, cancellation);

        }

        public static async Task<ResolverResult[]> Resolve(IEnumerable<(object refObject, string hostname)> hostNames,
            IPAddress[] dnsServers, IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {

            // Forward lookups ask for recursion, retry twice over TCP only, and discover name
            // servers themselves only when no list was given.
            var client = new LookupClient(
                new LookupClientOptions(dnsServers)
                {
                    Recursion = true,
                    ContinueOnDnsError = true,
                    ContinueOnEmptyResponse = false,
                    ThrowDnsErrors = false,
                    UseTcpOnly = true,
                    AutoResolveNameServers = dnsServers == null || dnsServers.Length == 0,

                    EnableAuditTrail = true,
                    RequestDnsSecRecords = true,
                    Retries = 2,
                    Timeout = TimeSpan.FromSeconds(DnsLookupTimeoutSeconds)
                });
            var refs = hostNames.ToArray();
            var resolveProgress = new StepProgressHandler(progress, refs.Count() * 2);

            var tasks = new List<Task<ResolverResult>>();
            {
                foreach (var (refObject, hostname) in refs)
                {
                    // Blank names are skipped before any progress step and yield no result, so the
                    // returned array can be shorter than the input; RefObject lets callers match
                    // entries back.
                    if (string.IsNullOrWhiteSpace(hostname))
                        continue;

                    // A cancelled token stops the loop with OperationCanceledException before the
                    // next lookup starts; lookups already started are not awaited.
                    cancellation.ThrowIfCancellationRequested();
                    resolveProgress.NextStep();

                    var task = client.GetHostEntryAsync(hostname)
                        .ContinueWith((r) =>
                        {
                            // Throwing with the same token inside the continuation marks its task
                            // cancelled, which makes the later WhenAll throw.
                            cancellation.ThrowIfCancellationRequested();
                            resolveProgress.NextStep();
                            if (r.IsFaulted)
                            {
                                // A failed lookup keeps the full exception text, stack included,
                                // and gets an empty address array rather than null.
                                return new ResolverResult(refObject, hostname, Array.Empty<IPAddress>())
                                {
                                    ErrorMessage = r.Exception?.ToString()
                                };
                            }
                            else
                            {
                                // Addresses is never null on this path: an empty entry or an empty
                                // address list both become an empty array.
                                return new ResolverResult(refObject, hostname,
                                    r.Result != null && r.Result.AddressList.Any() ? r.Result.AddressList : Array.Empty<IPAddress>());
                            }
                        }, cancellation);
                    tasks.Add(task);
                }
            }

            await Task.WhenAll(tasks);
            // Complete finishes the progress even when blank names left steps unused.
            resolveProgress.Complete();
            return tasks.Select((r) => r.Result).ToArray();
        }

        /// <summary>
        /// Looks up one name against only the given servers and returns its first IPv4 address, or
        /// null on failure or when the answer has no IPv4 address.
        /// </summary>
        public static async Task<IPAddress> Resolve(string hostName, IPAddress[] dnsServers, IProgress<IProgressDetails> progress, 
            CancellationToken cancellation)
        {
            var client = new LookupClient(
                new LookupClientOptions(dnsServers)
                {
                    Recursion = true,
                    ContinueOnDnsError = true,
                    ContinueOnEmptyResponse = false,
                    ThrowDnsErrors = false,
                    UseTcpOnly = true,
                    AutoResolveNameServers = false,

                    EnableAuditTrail = true,
                    RequestDnsSecRecords = true,
                    Retries = 2,
                    Timeout = TimeSpan.FromSeconds(DnsLookupTimeoutSeconds)
                });

            var resolveProgress = new StepProgressHandler(progress, 1);
            return await client.GetHostEntryAsync(hostName)
                .ContinueWith((r) =>
                {
                    cancellation.ThrowIfCancellationRequested();
                    resolveProgress.NextStep();
                    if (r.IsFaulted || r.Result == null)
                        return default(IPAddress);
                    if (r == null)
                        return default(IPAddress);
                    var r1 = r.Result;
                    if (r1 == null)
                        return default(IPAddress);
                    var r2 = r1.AddressList;
                    if (r2 == null)
                        return default(IPAddress);
                    // An answer that holds only IPv6 addresses also gives null.
                    return r2
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                }, cancellation);
        }


        public static Task<ResolverResult[]> Resolve(IEnumerable<IPAddress> ips, IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {
            // Null servers select the shared default options in the tuple overload.
            return Resolve(ips, null, progress, cancellation);
        }


        public static async Task<ResolverResult[]> Resolve(IEnumerable<IPAddress> ips, IPAddress[] dnsServers,
            IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {
            return await Resolve(ips.Select((x) => (default(object), x)), dnsServers, progress, cancellation);
        }


        public static async Task<ResolverResult[]> Resolve(IEnumerable<(object refObject, IPAddress ip)> ips, IPAddress[] dnsServers,
            IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {
            // A null or empty server list falls back to the shared default options, which are
            // non-recursive with no retries and discover the system's name servers themselves.
            var client = (dnsServers != null && dnsServers.Any())
                ? new LookupClient(
                    new LookupClientOptions(dnsServers)
                    {
                        Recursion = false,
                        ContinueOnDnsError = true,
                        ContinueOnEmptyResponse = false,
                        ThrowDnsErrors = false,
                        UseTcpOnly = true,
                        AutoResolveNameServers = false,

                        EnableAuditTrail = true,
                        RequestDnsSecRecords = true,
                        Retries = 0,
                        Timeout = TimeSpan.FromSeconds(DnsLookupTimeoutSeconds)
                    })
                : new LookupClient(DefaultDnsLookupClientOptions);

            var refs = ips.ToArray();
            // Unlike the forward batch, no input is skipped, so every entry uses both of its
            // progress steps.
            var resolveProgress = new StepProgressHandler(progress, refs.Count() * 2);

            var tasks = new List<Task<ResolverResult>>();
            {
                foreach (var (refObject, ip) in refs)
                {
                    cancellation.ThrowIfCancellationRequested();
                    resolveProgress.NextStep();

                    var task = client.GetHostEntryAsync(ip)
                        .ContinueWith((r) =>
                        {
                            cancellation.ThrowIfCancellationRequested();
                            resolveProgress.NextStep();
                            // On failure Hostname stays null and Addresses holds only the queried
                            // address. ErrorMessage keeps just the inner exception message.
                            if (r.IsFaulted || r.Result == null)
                            {
                                return new ResolverResult(refObject, null, new[] {ip})
                                {
                                    ErrorMessage = r.Exception?.InnerException?.Message
                                };
                            }
                            else
                            {
                                var hasIps = r.Result.AddressList.Any();
                                return new ResolverResult(refObject, r.Result.HostName, hasIps ? r.Result.AddressList : new[]{ip});
                            }
                        }, cancellation);
                    tasks.Add(task);
                }
            }

            await Task.WhenAll(tasks);
            resolveProgress.Complete();
            return tasks.Select((r) => r.Result).ToArray();
        }

        /// <summary>
        /// Reverse lookup of one address against only the given servers, with recursion and two
        /// retries. It returns the host name, or null when the lookup faults or gives no entry.
        /// </summary>
        public static async Task<string> Resolve(IPAddress ipAddress, IPAddress[] dnsServers,
            IProgress<IProgressDetails> progress, CancellationToken cancellation)
        {
            var client = new LookupClient(
                new LookupClientOptions(dnsServers)
                {
                    Recursion = true,
                    ContinueOnDnsError = true,
                    ContinueOnEmptyResponse = false,
                    ThrowDnsErrors = false,
                    UseTcpOnly = true,
                    AutoResolveNameServers = false,

                    EnableAuditTrail = true,
                    RequestDnsSecRecords = true,
                    Retries = 2,
                    Timeout = TimeSpan.FromSeconds(DnsLookupTimeoutSeconds)
                });

            var resolveProgress = new StepProgressHandler(progress, 1);
            return await client.GetHostEntryAsync(ipAddress)
                .ContinueWith((r) =>
                {
                    cancellation.ThrowIfCancellationRequested();
                    resolveProgress.NextStep();

                    if (r.IsFaulted || r.Result == null)
                    {
                        return null;
                    }
                    else
                    {
                        return r.Result.HostName;
                    }
                }, cancellation);
        }

        /// <summary>
        /// Returns IPv4 DNS servers, preferring the interface the system would use to reach
        /// sampleTargetHost. It falls back to the interface holding the first IPv4 address of this
        /// machine's host name, then to every DNS server of every active Ethernet or Wi-Fi
        /// interface. With no network available it returns an empty array.
        /// </summary>
        public static IPAddress[] GetDnsServers(string sampleTargetHost)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return Array.Empty<IPAddress>();

            if (!string.IsNullOrWhiteSpace(sampleTargetHost))
            {
                try
                {
                    // Connecting a UDP client sends no packet, but it resolves the host and makes
                    // the system choose a local endpoint; that local address identifies the
                    // outgoing interface. Resolution errors are swallowed by the empty catch and
                    // the fallbacks run.
                    using var client = new UdpClient(sampleTargetHost, 1);
                    var ipAddresses = GetDnsServersForLocalIp(
                            ((IPEndPoint) client.Client.LocalEndPoint)?.Address).Where(d => d.AddressFamily == AddressFamily.InterNetwork)
                        .ToArray();
                    if(ipAddresses.Any())
                        return ipAddresses;
                }
                catch (Exception)
                {
                }
            }

            // This lookup sits outside the try, so a failure to resolve the local host name
            // reaches the caller. A machine with no IPv4 address passes null, which gives an empty
            // list.
            var result  = GetDnsServersForLocalIp(Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork))
                .Where(d => d.AddressFamily == AddressFamily.InterNetwork).ToArray();

            if(!result.Any())
                result = GetDnsServers().Where(d => d.AddressFamily == AddressFamily.InterNetwork).ToArray();

            return result;
        }

        public static IPAddress[] GetLocalIpAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(r =>
                    r.OperationalStatus == OperationalStatus.Up &&
                    (r.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                     r.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                     r.NetworkInterfaceType == NetworkInterfaceType.Loopback))
                .SelectMany((r) => r.GetIPProperties().UnicastAddresses.Select(p => p.Address))
                .ToArray();
        }

        /// <summary>
        /// Finds the first active Ethernet or Wi-Fi interface that owns localAddress and lists at
        /// least one DNS server, and returns that interface's servers. Loopback is not considered
        /// here. A null address, or no matching interface, gives an empty array.
        /// </summary>
        private static IPAddress[] GetDnsServersForLocalIp(IPAddress localAddress)
        {
            if (localAddress == null)
                return Array.Empty<IPAddress>();

            return NetworkInterface.GetAllNetworkInterfaces()
                          .Where(r => r.OperationalStatus == OperationalStatus.Up &&
                                      (r.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                                       r.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                          .Select(r => r.GetIPProperties())
                          .Where(r => r.DnsAddresses.Any() &&
                                      r.UnicastAddresses.Any(a => a.Address.Equals(localAddress)))
                          .FirstOrDefault()?.DnsAddresses.ToArray() ?? Array.Empty<IPAddress>();
        }

        /// <summary>
        /// Returns the DNS servers of every active Ethernet or Wi-Fi interface in enumeration
        /// order, for both address families; callers filter to IPv4.
        /// </summary>
        private static IPAddress[] GetDnsServers()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(r =>
                    r.OperationalStatus == OperationalStatus.Up && (r.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                                           r.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                .Select(r => r.GetIPProperties())
                .Where(r => r.DnsAddresses.Any())
                .SelectMany((r) => r.DnsAddresses)
                .ToArray();
        }
    }
}
