/*
 * Operations that feed discovery results into the server discovery screens. They update disks from
 * config or from a connected target, set the vCenter and guest VM performance state, and connect
 * to servers found by an Active Directory scan. They also finish inventory-mode discovery, map
 * disk view models to servers and reset the view model. The protocol parameter is nullable.
 */
using System.Windows;
using System.Collections.Generic;
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Models.ViewModels.DiscoveryPhaseSteps;


namespace SeltaRio.Services.Windows.Collectors.SyvoVel {
    public interface IBaseServerDiscoveryService {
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
