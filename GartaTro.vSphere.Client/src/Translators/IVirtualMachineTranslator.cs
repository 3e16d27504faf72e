/*
 * Builds a VirtualMachine record from the properties read for one virtual machine.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Translators
{
    public interface IVirtualMachineTranslator
    {
        VirtualMachine Translate(VirtualMachineConfigInfo config, VirtualMachineSummary summary, GuestInfo guestInfo, VirtualMachineRuntimeInfo runtimeInfo);
    }
}
