/*
 * Save panel where the user names an output file and picks its folder. FileName and FilePath hold
 * the choice, the Browse command supports picking it, and IsFileNameValid with a status icon
 * reports the check on the name. Back, next and cancel commands move through the wizard.
 */
using SeltaRio.Models.ViewModels;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace SeltaRio.GenAI.SaveSiokit
{
    public interface ISaveSiokitViewModel : IWizardPanelViewModel, INotifyPropertyChanged
    {
        #region Commands

        public ICommand BrowseButtonAction { get; set; }

        public ICommand BackButtonAction { get; set; }

        public ICommand NextButtonAction { get; set; }

        public ICommand CancelButtonAction { get; set; }

        #endregion

        #region Properties
        public string FileName { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Icon and StatusIcon are WPF ImageSource values, so the view model supplies the images
        /// directly.
        /// </summary>
        public ImageSource Icon { get; set; }
        public ImageSource StatusIcon { get; set; }
        /// <summary>
        /// Settable, so validity is pushed in by whatever checks the name rather than computed by
        /// the contract.
        /// </summary>
        public bool IsFileNameValid { get; set; }
        public bool HasDescription { get; }
        #endregion

        #region Labels 

        public string HeaderText { get; set; }

        public string DescriptionText { get; set; }

        public string BackupNameText { get; set;}

        public string SaveBackupText { get; set;}

        public string BrowseButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string FilenamePlaceholder { get; set; }
        public string FileLocationPlaceholder { get; set; }        
        public string NextButtonText { get; set; }
        public string CancelButtonText { get; set; }
        #endregion
    }
}
