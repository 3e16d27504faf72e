/*
 * Exposes the Active Directory scan settings that a modal window gathers: domain, AD server, the
 * servers-only filter and credential prompting.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.ADScanConfiguration
{
    public interface IADScanConfigurationModal : IModalWindow
    {
        string Domain { get; set; }
        bool ShouldPromptForCredentials { get; set; }
        bool ServersOnly { get; set; }
        string ADServer { get; set; }
    }
}
