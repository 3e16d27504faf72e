/*
 * Backs the wizard panel for saving a backup file. The user edits FileName and FilePath or picks a
 * location with Browse, then moves on with Next or Skip, goes Back, or cancels. IsFileNameValid
 * and IsBeingBackedUp track whether the name is acceptable and whether the save is still running.
 * Icon, StatusIcon and HasDescription are get-only, so their values come from the implementation.
 * The other strings are localized labels, placeholders and button texts, and the panel raises
 * property changes for binding.
 */
using SeltaRio.Models.ViewModels;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace SeltaRio.SyvoVel.SaveSiokit
{
    /// <summary>
    /// Like the other wizard panels it is an IWizardPanelViewModel and disposable; its ImageSource
    /// members come from WPF's System.Windows.Media, which ties this interface to the WPF view
    /// layer.
    /// </summary>
    public interface ISaveSiokitViewModel
        : IWizardPanelViewModel,
        IDisposable,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the browse button action.
        /// </summary>
        ICommand BrowseButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the back button action.
        /// </summary>
        ICommand BackButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the next button action.
        /// </summary>
        ICommand NextButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the skip button action.
        /// </summary>
        ICommand SkipButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the cancel button action.
        /// </summary>
        ICommand CancelButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Gets the file type icon.
        /// </summary>
        ImageSource Icon { get; }

        /// <summary>
        /// Get-only image beside the file type Icon; it cannot be set through this interface.
        /// </summary>
        ImageSource StatusIcon { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the file name is correct.
        /// </summary>
        bool IsFileNameValid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the save has not finished.
        /// </summary>
        bool IsBeingBackedUp { get; set; }

        /// <summary>
        /// Gets a value indicating whether the backup file has a description.
        /// </summary>
        bool HasDescription { get; }

        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        string DescriptionText { get; set; }

        /// <summary>
        /// Gets or sets the paragraph one text.
        /// </summary>
        string ParagraphOneText { get; set; }

        /// <summary>
        /// Gets or sets the paragraph two text.
        /// </summary>
        string ParagraphTwoText { get; set; }

        /// <summary>
        /// Gets or sets the backup name text.
        /// </summary>
        string BackupNameText { get; set; }

        /// <summary>
        /// Gets or sets the save backup text.
        /// </summary>
        string SaveBackupText { get; set; }

        /// <summary>
        /// Gets or sets the browse button text.
        /// </summary>
        string BrowseButtonText { get; set; }

        /// <summary>
        /// Gets or sets the skip button text.
        /// </summary>
        string SkipButtonText { get; set; }

        /// <summary>
        /// Gets or sets the back button text.
        /// </summary>
        string BackButtonText { get; set; }

        /// <summary>
        /// Gets or sets the file name placeholder.
        /// </summary>
        string FilenamePlaceholder { get; set; }

        /// <summary>
        /// Gets or sets the file location placeholder.
        /// </summary>
        string FileLocationPlaceholder { get; set; }

        /// <summary>
        /// Gets or sets the next button text.
        /// </summary>
        string NextButtonText { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        string CancelButtonText { get; set; }
    }
}
