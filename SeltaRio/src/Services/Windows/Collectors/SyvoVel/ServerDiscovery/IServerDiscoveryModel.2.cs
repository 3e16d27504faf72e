/*
 * Declares the contract for updating and resetting a server discovery view model. An update takes
 * disks, a target, an optional protocol and a connection type. The file also lists three internal
 * server kinds.
 */
using DotNetPLog;

using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;


namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public interface IServerDiscoveryModel
    {
        void UpdateServerDiscoveryViewModel(ServerDiscoveryViewModel model, Disk[] disks, Target target, TargetProtocol? protocol, ConnectionType connectionType);
        void ResetServerDiscoveryViewModel(ServerDiscoveryViewModel serverDiscoveryViewModel);
    }

    enum ServerType
    {
        HYPERVSIOR,
        PHYSICAL,
        VIRTUAL
    }
}
