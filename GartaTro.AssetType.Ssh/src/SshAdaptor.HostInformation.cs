/*
 * Host facts that the other SshAdaptor pieces call for and that no piece held: CPU (lscpu, or
 * "xl info" on a Xen host), distro name, network interfaces and addresses, the number of Oracle
 * processes, the Xen hosts a machine belongs to, the strings that mark a virtual machine, and the
 * "Key: Value" reading of dmidecode and /proc output. Written from their callers, the result models and the
 * resource texts.
 */
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.DataModels;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Ssh.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Product names that only virtual machines report (dmidecode "Product Name").
        /// </summary>
        private static readonly string[] VirtualMachineModelStringPatterns =
        {
            "VMware Virtual Platform", "Virtual Machine", "VirtualBox", "KVM", "HVM domU", "Bochs", "OpenStack Compute", "Google Compute Engine"
        };

        /// <summary>
        /// Manufacturers that only virtual machines report (dmidecode "Manufacturer").
        /// </summary>
        private static readonly string[] VirtualMachineManufacturerStringPatterns =
        {
            "VMware", "Xen", "QEMU", "innotek", "Red Hat", "Nutanix", "Parallels", "Amazon EC2", "Bochs"
        };

        /// <summary>
        /// Reads lscpu. Counts stay 0 and texts empty when a field is not reported.
        /// </summary>
        private async Task<SshCpuInfo> GetCpuInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var lines = await GetCommandResultLines("LC_ALL=C lscpu", progress, cancellationToken) ?? new string[0];

            int.TryParse(GetValue(lines, "CPU(s)"), out var cpus);
            int.TryParse(GetValue(lines, "Core(s) per socket"), out var coresPerSocket);
            int.TryParse(GetValue(lines, "Socket(s)"), out var sockets);
            int.TryParse(GetValue(lines, "Thread(s) per core"), out var threadsPerCore);
            var mhz = GetValue(lines, "CPU MHz");
            if (string.IsNullOrEmpty(mhz))
                mhz = GetValue(lines, "CPU max MHz");
            double.TryParse(mhz, NumberStyles.Float, CultureInfo.InvariantCulture, out var cpuMhz);

            return new SshCpuInfo
            {
                Vendor = GetValue(lines, "Vendor ID"),
                ModelName = GetValue(lines, "Model name"),
                CpuMhz = cpuMhz,
                CpuCores = cpus,
                CoresPerSocket = coresPerSocket,
                Sockets = sockets,
                ThreadsPerCore = threadsPerCore,
                HypervisorVendor = GetValue(lines, "Hypervisor vendor"),
                VirtualizationType = GetValue(lines, "Virtualization type")
            };
        }

        /// <summary>
        /// On a Xen host lscpu sees only the virtual CPUs of dom0, so CPU and memory come from
        /// "xl info" (memory there in MiB, returned in bytes like /proc/meminfo's).
        /// </summary>
        private async Task<(SshMemoryInfo memoryInfo, SshCpuInfo cpu)> GetXenCpuInformation(StepProgressHandler stepProgress, string modelName, string vendor, CancellationToken cancellationToken)
        {
            var xlInfo = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("xl info", SshCommandOptions.Optional),
                stepProgress.NextStepProgress(Language.GetMemoryInfo_Step), cancellationToken);

            int.TryParse(ExtractKeyValue(xlInfo, "nr_cpus"), out var cpus);
            int.TryParse(ExtractKeyValue(xlInfo, "cores_per_socket"), out var coresPerSocket);
            int.TryParse(ExtractKeyValue(xlInfo, "threads_per_core"), out var threadsPerCore);
            double.TryParse(ExtractKeyValue(xlInfo, "cpu_mhz"), NumberStyles.Float, CultureInfo.InvariantCulture, out var cpuMhz);
            ulong.TryParse(ExtractKeyValue(xlInfo, "total_memory"), out var totalMemoryMb);
            ulong.TryParse(ExtractKeyValue(xlInfo, "free_memory"), out var freeMemoryMb);

            var cpu = new SshCpuInfo
            {
                Vendor = vendor,
                ModelName = modelName,
                CpuMhz = cpuMhz,
                CpuCores = cpus,
                CoresPerSocket = coresPerSocket,
                ThreadsPerCore = threadsPerCore,
                Sockets = coresPerSocket * threadsPerCore > 0 ? cpus / (coresPerSocket * threadsPerCore) : 0,
                HypervisorVendor = "Xen"
            };
            var memory = new SshMemoryInfo { TotalMemory = totalMemoryMb * 1024 * 1024, FreeMemory = freeMemoryMb * 1024 * 1024 };

            stepProgress.Complete();
            return (memory, cpu);
        }

        /// <summary>
        /// PRETTY_NAME of /etc/os-release, else lsb_release's description, else "Unknown".
        /// </summary>
        private async Task FillDistroInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var osRelease = await GetFileContent("/etc/os-release", progress, cancellationToken);
            var distro = osRelease?.Split('\n')
                .Select(line => line.Trim())
                .Where(line => line.StartsWith("PRETTY_NAME="))
                .Select(line => line.Substring("PRETTY_NAME=".Length).Trim('"', '\''))
                .FirstOrDefault();

            if (string.IsNullOrWhiteSpace(distro))
            {
                distro = (await Connector.ExecuteCommand(CommandFactory.CreateCommand("lsb_release -ds", SshCommandOptions.Optional), progress, cancellationToken))?.Trim('"');
            }

            _info.DistroName = string.IsNullOrWhiteSpace(distro) ? Language.Unknown_Linux_Distro : distro;
        }

        /// <summary>
        /// The host's addresses (hostname -I, loopback and link-local left out) and its network
        /// interfaces from /sys/class/net whose names have a known prefix, with link speed (Mb/s)
        /// and IPv4 address.
        /// </summary>
        private async Task<SshNetworkInformation> GatherNetworkInformationAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var stepProgress = new StepProgressHandler(progress, 3, Trace);

            var addresses = await Connector.ExecuteCommand(CommandFactory.CreateCommand("hostname -I", SshCommandOptions.Optional),
                stepProgress.NextStepProgress(Language.GetServerIPs_Step), cancellationToken);
            var ipAddresses = (addresses ?? string.Empty)
                .Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(address => !SshConstants.LocalIpAddresses.Any(local => address.StartsWith(local, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            var interfaces = new List<SshNetworkInterface>();
            var names = (await ListFolder("/sys/class/net", stepProgress.NextStepProgress(Language.GetNetworkInterfaceSpeed_Step), cancellationToken)) ?? new List<string>();
            var ipProgress = stepProgress.NextStepProgress(Language.GetNetworkInterfaceIpAddress_Step);
            foreach (var name in names.Where(name => SshConstants.NetworkInterfacesPrefixes.Any(prefix => name.StartsWith(prefix))))
            {
                var speed = await Connector.ExecuteCommand(CommandFactory.CreateCommand($"cat {QuoteShellArgument("/sys/class/net/" + name + "/speed")}", SshCommandOptions.Optional),
                    ipProgress, cancellationToken);
                var address = await Connector.ExecuteCommand(CommandFactory.CreateCommand($"PATH=$PATH:/sbin:/usr/sbin ip -o -4 addr show dev {QuoteShellArgument(name)}", SshCommandOptions.Optional),
                    ipProgress, cancellationToken);
                // "2: eth0    inet 172.17.0.2/16 brd ..." gives 172.17.0.2
                var inet = address?.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .SkipWhile(field => field != "inet").Skip(1).FirstOrDefault()?.Split('/').First();

                interfaces.Add(new SshNetworkInterface(_config.Host)
                {
                    Interface = name,
                    Speed = speed,
                    IpAddress = inet
                });
            }

            stepProgress.Complete();
            return new SshNetworkInformation { NetworkInterfaces = interfaces, IpAddresses = ipAddresses };
        }

        /// <summary>
        /// Number of running processes whose name starts with "ora_" (Oracle database background
        /// processes).
        /// </summary>
        private async Task<long> GetOracleProcessesCount(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var count = await Connector.ExecuteCommand(CommandFactory.CreateCommand("cat /proc/[0-9]*/comm 2>/dev/null | grep -c '^ora_'", SshCommandOptions.Optional),
                progress, cancellationToken);
            long.TryParse(count, out var result);
            return result;
        }

        /// <summary>
        /// On a Xen host (xe installed), the Xen hosts of the pool become the hosting computer
        /// systems; elsewhere VmInfo stays unset.
        /// </summary>
        private async Task FillVirtualMachines(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (!await IsCommandInstalled("xe", cancellationToken))
                return;

            var output = await Connector.ExecuteCommand(CommandFactory.CreateElevatedCommand("xe host-list params=uuid,name-label,name-description", SshCommandOptions.Optional),
                progress, cancellationToken);
            if (string.IsNullOrWhiteSpace(output))
                return;

            // Records look like "uuid ( RO)    : 1f2e..." / "name-label ( RW): host1", one blank
            // line between hosts.
            var hosts = new List<SshVmHostingComputerSystem>();
            foreach (var line in output.Split('\n'))
            {
                var parts = line.Split(new[] { ':' }, 2);
                if (parts.Length != 2)
                    continue;
                var key = parts[0].Split('(')[0].Trim();
                var value = parts[1].Trim();
                if (key == "uuid")
                    hosts.Add(new SshVmHostingComputerSystem { Name = value });
                else if (key == "name-label" && hosts.Any())
                    hosts.Last().ElementName = value;
                else if (key == "name-description" && hosts.Any())
                    hosts.Last().Description = value;
            }

            if (hosts.Any())
                _info.VmInfo = new SshVmInformation { HostingComputerSystems = hosts.ToArray() };
        }

        /// <summary>
        /// Text after key on the first line that starts with it, trimmed ("read_bytes: 4096" gives
        /// "4096"), or null.
        /// </summary>
        private static string ParseStringValue(string[] lines, string key)
        {
            return lines?.FirstOrDefault(line => line.StartsWith(key))?.Substring(key.Length).Trim();
        }

        /// <summary>
        /// Value of the first "Key: Value" line whose key equals key, or null.
        /// </summary>
        private static string ExtractKeyValue(string text, string key)
        {
            return text?.Split('\n')
                .Select(line => line.Split(new[] { ':' }, 2))
                .Where(parts => parts.Length == 2 && parts[0].Trim() == key)
                .Select(parts => parts[1].Trim())
                .FirstOrDefault();
        }

        /// <summary>
        /// The "System Information" block (DMI type 1) of a full dmidecode dump, or null.
        /// </summary>
        private static string ExtractSystemInfoFromDmiResult(string dmiResult)
        {
            var block = dmiResult?.Split('\n')
                .SkipWhile(line => line.Trim() != "System Information")
                .TakeWhile(line => !string.IsNullOrWhiteSpace(line))
                .ToList();
            return block == null || !block.Any() ? null : string.Join("\n", block);
        }
    }
}
