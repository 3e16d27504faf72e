/*
 * Drives server discovery. Disk updates come either from configuration or from a wizard step with
 * its target and connection type. Servers are connected from an Active Directory scan, and disk
 * view models map back to servers. Separate calls set vCenter, guest VM and inventory-mode state
 * or reset the view model.
 */
using System.Collections.Generic;
using SeltaRio.Controls.Base;
using SeltaRio.Enums;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Enums;
using DotNetPLog;

namespace SeltaRio.Services.Windows.Collectors.SyvoVel
{
    public interface IBaseServerDiscoveryService
    {
        void UpdateDisksFromConfig(Disk[] disks, TargetProtocol? protocol);
        void UpdateDisks(WizardPanelControl stepPanel, Disk[] disks, Target target, TargetProtocol? protocol, ConnectionType connectionType);
        void SetHasVCenter();
        void UpdateGuestVMsPerformance();
        void BeginConnectingToServers(ActiveDirectoryScanResults scanResults);
        void InventoryModeDiscoveryComplete(SelectServersStepViewModel viewModel);
        ServerViewModel[] GetServers(IEnumerable<DiskViewModel> diskModels);
        void ResetViewModel();
    }
}
