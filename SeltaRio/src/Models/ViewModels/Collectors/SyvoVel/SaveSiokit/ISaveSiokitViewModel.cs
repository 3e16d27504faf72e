using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using SeltaRio.Interfaces.Wizard;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.SaveSiokit
{
    /// <summary>
    /// Wizard step for choosing where a SIOKIT file is saved.
    /// </summary>
    public interface ISaveSiokitViewModel : IWizardPanelViewModel, IDisposable, INotifyPropertyChanged
    {
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public ImageSource Icon { get; }
        public ImageSource StatusIcon { get; }

        /// <summary>
        /// Next should only proceed when this is true.
        /// </summary>
        public bool IsFileNameValid { get; set; }

        /// <summary>
        /// True while the file is being written, so the step can show its StatusIcon.
        /// </summary>
        public bool IsBeingBackedUp { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has an description. If it doesn't, then the header shouldn't be visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has description; otherwise, <c>false</c>.
        /// </value>
        public bool HasDescription { get; }

        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        /// <value>
        /// The header text.
        /// </value>
        public string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        /// <value>
        /// The description text.
        /// </value>
        public string DescriptionText { get; set; }

        /// <summary>
        /// Gets or sets the paragraph one text.
        /// </summary>
        /// <value>
        /// The paragraph one text.
        /// </value>
        public string ParagraphOneText { get; set; }

        /// <summary>
        /// Gets or sets the paragraph two text.
        /// </summary>
        /// <value>
        /// The paragraph two text.
        /// </value>
        public string ParagraphTwoText { get; set; }

        /// <summary>
        /// Gets or sets the backup name text.
        /// </summary>
        /// <value>
        /// The backup name text.
        /// </value>
        public string BackupNameText { get; set; }

        /// <summary>
        /// Labels for the save, browse, skip and back controls.
        /// </summary>
        public string SaveBackupText { get; set; }
        public string BrowseButtonText { get; set; }
        public string SkipButtonText { get; set; }
        public string BackButtonText { get; set; }

        public string FilenamePlaceholder { get; set; }
        public string FileLocationPlaceholder { get; set; }
        public string NextButtonText { get; set; }
        public string CancelButtonText { get; set; }

        public ICommand BrowseButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        /// <summary>
        /// Skip goes on without saving a file.
        /// </summary>
        public ICommand SkipButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
    }
}
