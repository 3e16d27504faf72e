/*
 * Backs a page where the user picks between an API-based and a script-based collection, and each
 * choice has a label and notes. The chosen option sits in RunOption as a NotifyObject of
 * CollectorMethodOptions. CanGoBack and UnregisteredRestriction are plain flags set by the caller,
 * and no code here reads them.
 */
using System.Windows.Input;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.Shared
{
    public class CollectionMethodSelectionViewModel
    {
        public string HeaderText { get; set; }
        public string ApiCollectionLabel { get; set; }
        public string ApiCollectionNotes { get; set; }
        public string ScriptCollectionLabel { get; set; }
        public string ScriptCollectionNotes { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public bool CanGoBack { get; set; }
        public bool UnregisteredRestriction { get; set; }
        public NotifyObject<CollectorMethodOptions> RunOption { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
