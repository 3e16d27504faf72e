using System;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    /// <summary>
    /// Holds only a host name and an operating system for one row of a VM list; it raises no change
    /// notifications, so edits made after binding do not show.
    /// </summary>
    public class VirtualMachineViewModel
    {
        public VirtualMachineViewModel()
        {
        }

        /// <summary>
        /// The server flow (V2) builds its rows from a discovered server: its name and operating
        /// system, "Unknown OS" when none is known.
        /// </summary>
        public VirtualMachineViewModel(GartaTro.SyvoVel.DomainObjects.Server server)
        {
            HostName = server.Name;
            OperatingSystem = server.OperatingSystem ?? "Unknown OS";
        }

        public string HostName { get; set; }
        public string OperatingSystem { get; set; }
    }
}
