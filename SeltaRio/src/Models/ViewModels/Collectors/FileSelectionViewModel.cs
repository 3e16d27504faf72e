/*
 * Holds text, commands and two file lists for the screen where the user browses for exported files
 * to import. The class raises no change notices of its own, so text must be set before binding.
 * The lists are ObservableCollections, so adding or removing entries still updates the view, while
 * replacing a whole list does not.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class FileSelectionViewModel
    {
        #region Constants
        #endregion

        #region Enums        
        #endregion

        #region Actions

        #endregion

        #region Constructors
        public FileSelectionViewModel()
        {
        }
        #endregion

        #region Properties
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
        /// <summary>
        /// A second list of the same item type, kept separate from FileSelectionAttribute; both
        /// stay null until assigned.
        /// </summary>
        public ObservableCollection<FileSelectionAttributeModel> ImplFileSelectionAttribute { get; set; }
        #endregion
    }
}
