/*
 * Active Directory variant of the discovery callback. Scan results start an automatic connect
 * pass, and separate calls finish that pass, finish a retry of failed connections, and set up the
 * scan configuration.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;

namespace SeltaRio.Controllers.Windows.Collectors.SyvoVel
{
    public interface IActiveDirectoryConnectionCallback : IServerDiscoveryCallback, IConnectionProvider
    {
        void InitializeADAutoConnectProcess(ActiveDirectoryScanResults scanResults);
        void CompleteADAutoConnectProcess();
        void CompleteADFailedConnectionRetryProcess();
        void InitializeADScanConfiguration();
    }
}
