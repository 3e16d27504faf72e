/*
 * Binds the saved-report screen: header and paragraph text, the saved file path and Excel path,
 * and button labels, each paired with a command for the web portal, main menu, quit and file path
 * clicks.
 */
using System.Windows.Input;
using SeltaRio.Interfaces.Wizard;
using SeltaRio.Utility.CustomObjects;
using System.ComponentModel;
using System;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InventoryReportSaved
{
    public interface IInventoryReportSavedViewModel : INotifyPropertyChanged, IWizardPanelViewModel, IDisposable
    {
        string HeaderText { get; set; }
        string ParagraphOneText { get; set; }
        string QuitButtonText { get; set; }
        string FilePathText { get; set; }
        string ExcelPath { get; set; }
        string GoToMainMenuButtonText { get; set; }
        string GoToWebPortalButtonText { get; set; }
        bool ContainFilePath { get; set; }

        /// <summary>
        /// Unlike the other buttons, the Excel button is a single ButtonObject rather than a label
        /// plus ICommand pair.
        /// </summary>
        ButtonObject OpenExcelButton { get; set; }

        ICommand GoToWebPortalButtonAction { get; set; }

        ICommand GoToMainMenuButtonAction { get; set; }

        ICommand QuitButtonAction { get; set; }

        ICommand FilePathAction { get; set; }
    }
}
