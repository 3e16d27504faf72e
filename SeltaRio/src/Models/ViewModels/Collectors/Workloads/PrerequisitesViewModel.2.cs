/*
 * Carries the texts and commands of a workload prerequisites page. Four sections each pair a label
 * with its text: collection prerequisites, supported platforms, connectivity and permissions.
 * Back, cancel and next each have an ICommand, and BackButtonNext is the string kept beside
 * BackButtonAction.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class PrerequisitesViewModel
    {
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public string BackButtonNext { get; set; }
        public ICommand BackButtonAction { get; set; }
        public string CollectionPreReqLabel { get; set; }
        public string CollectionPreReqText { get; set; }
        public string SupportedPlatformLabel { get; set; }
        public string SupportedPlatformText { get; set; }
        public string ConnectivityLabel { get; set; }
        public string ConnectivityText { get; set; }
        public string PermissionsLabel { get; set; }
        public string PermissionsText { get; set; }
    }
}
