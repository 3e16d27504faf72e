/*
 * Applies the disks found on a target to a ServerDiscoveryViewModel, given the target, an optional
 * protocol and the connection type. It can also reset that view model.
 */
using System.Windows;
using DotNetPLog;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel.ServerDiscovery
{
    public interface IServerDiscoveryModel
    {
        void UpdateServerDiscoveryViewModel(ServerDiscoveryViewModel model, Disk[] disks, Target target, TargetProtocol? protocol, ConnectionType connectionType);
        void ResetServerDiscoveryViewModel(ServerDiscoveryViewModel serverDiscoveryViewModel);
    }
}
