/*
 * Holds what an Oracle folder selection page shows and tracks: prompts, a browse button, warnings
 * for missing AWR or disk files, a message that a capacity file is optional, and labels for the
 * three extensions. The live values are the chosen directory, an option flag and three file
 * counts, and each is wrapped in NotifyObject. The texts and commands are plain properties.
 */
using SeltaRio.Utility.CustomObjects;
using System.Windows.Input;
using SeltaRio.Models.ViewModels.Entities;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads.Oracle
{
    public class OracleFolderSelectionViewModel
    {
        public string HeaderText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string ParagraphThreeText { get; set; }
        public string BrowseForFileButtonText { get; set; }
        public string NoAwrFileWarning { get; set; }
        public string NoDiskFileWarning { get; set; }
        public string OptionalCapacityFileMessage { get; set; }
        public string AwrExtensionLabel { get; set; }
        public string DiskExtensionLabel { get; set; }
        public string CapacityExtensionLabel { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ConfirmProceedModelExtensionModel ConfirmProceedOption { get; set; }
        public ICommand BrowseForFileButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public NotifyObject<bool> OptionChecked { get; set; }
        public string OptionDescription { get; set; }
        /// <summary>
        /// Each count is set on its own, and nothing here keeps them in step with
        /// SelectedDirectory.
        /// </summary>
        public NotifyObject<int> AwrFileCount { get; set; }
        public NotifyObject<int> DiskFileCount { get; set; }
        public NotifyObject<int> TextFileCount { get; set; }
        public NotifyObject<string> SelectedDirectory { get; set; }
    }
}
