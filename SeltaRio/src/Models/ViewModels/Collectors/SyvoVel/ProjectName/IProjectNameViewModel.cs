/*
 * Wizard panel holding the ProjectName string along with header, description and hint text, plus
 * Back, Next and Cancel commands.
 */
using System.Windows.Input;
using SeltaRio.Interfaces.Wizard;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Utility.CustomObjects;
using System;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ProjectName
{
    public interface IProjectNameViewModel : IWizardPanelViewModel, IDisposable
    {
        ICommand BackButtonAction { get; set; }
        ICommand NextButtonAction { get; set; }
        ICommand CancelButtonAction { get; set; }

        string HeaderText { get; set; }
        string DescriptionText { get; set; }
        string HintText { get; set; }
        string ProjectName { get; set; }
    }
}
