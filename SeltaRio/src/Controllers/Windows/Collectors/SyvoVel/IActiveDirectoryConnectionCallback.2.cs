/*
 * Server discovery callback that adds Active Directory auto-connect, failed-retry completion and
 * scan setup steps.
 */
using DotNetPLog;

namespace SeltaRio.Controllers.Windows.Collectors.SyvoVel
{
    public interface IActiveDirectoryConnectionCallback : IServerDiscoveryCallback
    {
        void InitializeADAutoConnectProcess(ActiveDirectoryScanResults scanResults);
        void CompleteADAutoConnectProcess();
        void CompleteADFailedConnectionRetryProcess();
        void InitializeADScanConfiguration();
    }
}
