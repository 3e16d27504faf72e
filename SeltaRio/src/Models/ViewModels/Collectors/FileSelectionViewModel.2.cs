/*
 * Holds the text and commands for a file selection page: a header, three paragraphs, labels for
 * the browse, back, cancel and next buttons, and one ICommand for each of those four buttons. It
 * has no logic, so whoever builds it must fill every property. The chosen files are kept in an
 * observable collection of FileSelectionAttributeModel items, and a
 * ConfirmProceedModelExtensionModel holds the confirm-to-proceed option.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Workflow;
using SeltaRio.Models.Models.Workflow.Collectors;
using SeltaRio.Utility.Logging;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class FileSelectionViewModel
    {
        public string HeaderText { get; set; }
        public string ParagraphOneText { get; set; }
        public string ParagraphTwoText { get; set; }
        public string ParagraphThreeText { get; set; }
        public string BrowseForFileButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ConfirmProceedModelExtensionModel ConfirmProceedOption { get; set; }
        public ICommand BrowseForFileButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ObservableCollection<FileSelectionAttributeModel> FileSelectionAttribute { get; set; }
    }
}
