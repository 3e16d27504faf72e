/*
 * Discovery-side callbacks used while connecting servers. They expose the protocol in use, the
 * connection modal driving the attempt, and the disk list that found disks are added to or reset
 * from. Several entry points start a connection process, and prompts return the user's choice for
 * EvteTo clusters and SSL certificates.
 */
using System.Collections.Generic;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;

namespace SeltaRio.Controllers.Windows.Collectors.SyvoVel
{
    public interface IServerDiscoveryCallback : IConnectionProvider
    {
        /// <summary>
        /// Nullable, so null means no protocol is currently set.
        /// </summary>
        TargetProtocol? CurrentProtocol { get; set; }
        IConnectionControllerModalTemp CurrentConnectionType { get; }
        IEnumerable<DiskViewModel> Disks { get; set; }
        void AddDisks(Target target, Disk[] disks, bool addedViaConfig);
        void DisplayAdScanResults();
        /// <summary>
        /// Both prompts return the user's answer directly, so the caller branches on OK/Cancel or
        /// on the chosen certificate option without waiting for a later callback.
        /// </summary>
        MessageBoxPromptResultOkCancel DisplayEvtetoClusterDescriptorsForSelection(EvtetoClusterDescriptor[] clusters);
        EvtetoSslCertificateOption DisplayEvtetoSslCertificateOptions(Target target);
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
