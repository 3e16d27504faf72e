/*
 * Carries the text, commands and changing values for the Oracle step where a folder of exported
 * files is chosen. The view shows AWR, disk and text file counts from the wrapped integers, with
 * warning text for when no AWR or disk files are found and a message about the optional capacity
 * file. It also shows a confirm-to-proceed option and the selected directory.
 */
using SeltaRio.Utility.CustomObjects;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads.Oracle
{
    public class OracleFolderSelectionViewModel
    {
        public string HeaderText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string ParagraphThreeText { get; set; }
        public string BrowseForFileButtonText { get; set; }
        // Warnings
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
        /// <summary>
        /// OptionChecked, the three counts and SelectedDirectory are wrappers whose Value can
        /// change after binding. The strings and commands beside them report nothing when
        /// reassigned.
        /// </summary>
        public NotifyObject<bool> OptionChecked { get; set; }
        public string OptionDescription { get; set; }
        public NotifyObject<int> AwrFileCount { get; set; }
        public NotifyObject<int> DiskFileCount { get; set; }
        public NotifyObject<int> TextFileCount { get; set; }
        public NotifyObject<string> SelectedDirectory { get; set; }
    }
}
