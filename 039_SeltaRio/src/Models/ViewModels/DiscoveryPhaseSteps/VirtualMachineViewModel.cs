using System;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    /// <summary>
    /// Holds only a host name and an operating system for one row of a VM list; it raises no change
    /// notifications, so edits made after binding do not show.
    /// </summary>
    public class VirtualMachineViewModel
    {
        public string HostName { get; set; }
        public string OperatingSystem { get; set; }
    }
}
