/*
 * Display row for a virtual machine that copies the server's name and operating system once, at
 * construction, and substitutes "Unknown OS" for a null system.
 */
using GartaTro.SyvoVel.DomainObjects;

namespace SeltaRio.SyvoVel.ServerDiscovery.Impl
{
    public class VirtualMachineViewModel
    {
        public string HostName { get; set; }
        public string OperatingSystem { get; set; }

        public VirtualMachineViewModel(Server server)
        {
            HostName = server.Name;
            OperatingSystem = server.OperatingSystem ?? "Unknown OS";
        }
    }
}
