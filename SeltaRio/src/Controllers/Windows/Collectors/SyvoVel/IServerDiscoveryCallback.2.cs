/*
 * Callback that connection services use during server discovery. It carries the current protocol,
 * the current connection modal and the disk list, and it starts each connection flow: automate,
 * from config, remote and imported list. It also shows scan results, cluster and certificate
 * choices and Active Directory errors, and it retries connections.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Settings;
using System.Collections.Generic;

namespace SeltaRio.Controllers.Windows.Collectors.SyvoVel
{
    public interface IServerDiscoveryCallback : IConnectionProvider
    {
        /// <summary>
        /// Nullable, so a null value means no protocol has been set.
        /// </summary>
        TargetProtocol? CurrentProtocol { get; set; }
        IConnectionControllerModalTemp CurrentConnectionType { get; }
        IEnumerable<DiskViewModel> Disks { get; set; }

        void AddDisks(Target target, Disk[] disks, bool addedViaConfig);
        void DisplayAdScanResults();

        MessageBoxPromptResultOkCancel DisplayEvtetoClusterDescriptorsForSelection(EvtetoClusterDescriptor[] clusters);
        Utility.Enums.EvtetoSslCertificateOption DisplayEvtetoSslCertificateOptions(Target target);
        void InitializeServerForAutomateProcess();
        void RetryConnection();
        void RetryRemoteConnection();
        void ShowAdSearchError(string title, string body);

        void UpdateScanResults(ActiveDirectoryScanResults scanResults);
        void ResetDisks();

        void InventoryModeDiscoveryComplete();
        void InitializeServerFromConfigConnectionProcess(PreConfigConnection preConfig);
        void InitializeRemoteServerConnectionProcess();
        void InitializeImportServerList();
    }
}
