/*
 * Backs the wizard panel shown once an inventory report is saved. It holds header and paragraph
 * text, the saved file path and Excel path, and buttons to open Excel or launch the web portal. It
 * also offers commands to go to the portal, the main menu or quit. ContainFilePath together with
 * FilePathAction controls how the saved path is presented.
 */
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.InventoryReportSaved
{
    /// <summary>
    /// OpenExcelButton and LaunchWebPortalButton are ButtonObject members, while the portal, main
    /// menu and quit actions are plain ICommand members with their own text strings.
    /// </summary>
    public interface IInventoryReportSavedViewModel
        : INotifyPropertyChanged,
        IWizardPanelViewModel,
        IDisposable
    {
        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the paragraph one text.
        /// </summary>
        string ParagraphOneText { get; set; }

        /// <summary>
        /// Gets or sets the quit button text.
        /// </summary>
        string QuitButtonText { get; set; }

        /// <summary>
        /// Text for the saved file location, kept apart from ExcelPath, which holds the Excel file
        /// path.
        /// </summary>
        string FilePathText { get; set; }

        /// <summary>
        /// Gets or sets the path of the saved Excel file.
        /// </summary>
        string ExcelPath { get; set; }

        /// <summary>
        /// Gets or sets the go to main menu button text.
        /// </summary>
        string GoToMainMenuButtonText { get; set; }

        /// <summary>
        /// Gets or sets the OPen excel button object
        /// </summary>
        ButtonObject OpenExcelButton { get; set; }

        /// <summary>
        /// Gets or sets the Launch Web Portal button object
        /// </summary>
        ButtonObject LaunchWebPortalButton { get; set; }

        /// <summary>
        /// Gets or sets the Go To Web Portal button text
        /// </summary>
        string GoToWebPortalButtonText { get; set; }

        /// <summary>
        /// Gets or sets if the view model contains a file path
        /// </summary>
        bool ContainFilePath { get; set; }

        /// <summary>
        /// Gets or sets the go to web portal button action.
        /// </summary>
        ICommand GoToWebPortalButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the go to main menu button action.
        /// </summary>
        ICommand GoToMainMenuButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the quit button action.
        /// </summary>
        ICommand QuitButtonAction { get; set; }

        /// <summary>
        /// Gets or sets whether there is a saved file or not (hyperlink / label) action
        /// </summary>
        ICommand FilePathAction { get; set; }
    }
}
