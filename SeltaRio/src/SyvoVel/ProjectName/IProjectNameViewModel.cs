/*
 * Backs the wizard panel where the user enters a project name, with header, description and hint
 * text and with back, next and cancel commands.
 */
using SeltaRio.Models.ViewModels;
using System;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.ProjectName
{
    public interface IProjectNameViewModel : IWizardPanelViewModel,
        IDisposable
    {
        /// <summary>
        /// Gets or sets the go to back button action.
        /// </summary>
        ICommand BackButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the next button action.
        /// </summary>
        ICommand NextButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the cancel button action.
        /// </summary>
        ICommand CancelButtonAction { get; set; }

        // Content
        string HeaderText { get; set; }
        string DescriptionText { get; set; }
        string HintText { get; set; }

        /// <summary>
        /// A plain string, and the interface does not extend INotifyPropertyChanged, so change
        /// notification depends on the implementation.
        /// </summary>
        string ProjectName { get; set; }
    }
}
