/*
 * Builds a flat VirtualMachine record from four property objects of one virtual machine: its
 * config, summary, guest info and runtime info. Optional counts become null when their Specified
 * flag is false. The tools version is blanked when tools are reported as not installed. The
 * operating system name falls back through three sources in a fixed order.
 */
using System.Linq;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Translators.Impl
{
    public class VirtualMachineTranslator : IVirtualMachineTranslator
    {
        public VirtualMachine Translate(
            VirtualMachineConfigInfo config,
            VirtualMachineSummary summary,
            GuestInfo guestInfo,
            VirtualMachineRuntimeInfo runtimeInfo)
        {
            var virtualMachine = new VirtualMachine
            {
                ManagedObjectId = summary.vm.Value,
                Hostname = guestInfo.hostName,
                Name = config.name,
                IsRunning = runtimeInfo.powerState == VirtualMachinePowerState.poweredOn,
                PowerState = runtimeInfo.powerState.ToString(),
                CpuCount = config.hardware.numCPU
            };

            // The Specified flags tell an absent value from a real zero: numEthernetCardsSpecified
            // false gives null, not a count of 0, and the same rule applies to cores per socket.
            virtualMachine.EthernetCardCount = summary.config.numEthernetCardsSpecified ? summary.config.numEthernetCards : null;
            virtualMachine.CoresPerSocket = config.hardware.numCoresPerSocketSpecified ? config.hardware.numCoresPerSocket : null;
            virtualMachine.MemoryMib = config.hardware.memoryMB;
            virtualMachine.MemoryUsedMib = summary.quickStats.guestMemoryUsage;
            virtualMachine.ConsumedMemoryMib = summary.quickStats.hostMemoryUsage;
            virtualMachine.ConnectionState = runtimeInfo.connectionState.ToString();
            virtualMachine.IsTemplate = summary.config.template;
            virtualMachine.UnsharedCapacityBytes = summary.storage.unshared;
            virtualMachine.Uuid = config.uuid;
            virtualMachine.InstanceUuid = config.instanceUuid;
            // If guestInfo.net is null, GuestNetworks is null rather than an empty list; an entry
            // whose ipAddress is null gets an empty address list instead.
            virtualMachine.GuestNetworks = guestInfo.net?.Select(networkInformation => new GuestNetworkInformation
            {
                Name = networkInformation.network,
                IpAddresses = networkInformation.ipAddress?.ToList() ?? new System.Collections.Generic.List<string>()
            }).ToList();
            virtualMachine.BootTime = runtimeInfo.bootTime;
            virtualMachine.DateProvisioned = config.createDate;
            // Only the exact status "guestToolsNotInstalled" gives an empty string; any other
            // status, including null, keeps toolsVersion as reported.
            virtualMachine.EvteToToolsVersion = guestInfo.toolsVersionStatus2 != "guestToolsNotInstalled"
                ? guestInfo.toolsVersion
                : string.Empty;
            // The first non-blank value wins: guest-reported full name, then configured full name,
            // then guest family; if all three are blank, OperatingSystem keeps whatever value the
            // new record started with.
            if (!string.IsNullOrWhiteSpace(guestInfo.guestFullName))
            {
                virtualMachine.OperatingSystem = guestInfo.guestFullName;
            }
            else if (!string.IsNullOrWhiteSpace(config.guestFullName))
            {
                virtualMachine.OperatingSystem = config.guestFullName;
            }
            else if (!string.IsNullOrWhiteSpace(guestInfo.guestFamily))
            {
                virtualMachine.OperatingSystem = guestInfo.guestFamily;
            }

            return virtualMachine;
        }
    }
}
