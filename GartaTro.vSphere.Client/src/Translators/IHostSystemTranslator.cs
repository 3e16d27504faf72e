/*
 * Builds a HostSystem record from the properties read for one host.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Translators
{
    public interface IHostSystemTranslator
    {
        HostSystem Translate(string hostSystemName, HostConfigInfo configInfo, HostHardwareInfo hardwareInfo, HostListSummary summaryInfo, ManagedObjectReference[] hostVirtualMachineList, HostRuntimeInfo runtimeInfo, string configStatus);
    }
}
