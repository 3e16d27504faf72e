/*
 * Wizard panel asking whether to reuse a saved configuration: commands to use it, not use it, or
 * cancel, plus header, instructions and the label of each button.
 */
using System.Windows.Input;
using SeltaRio.Interfaces.Wizard;
using SeltaRio.Models.MessageDisplaySettings.Result;
using System;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.SavedSettings
{
    public interface ISavedSettingsViewModel : IWizardPanelViewModel, IDisposable
    {
        ICommand Cancel { get; set; }
        ICommand UseSavedConfig { get; set; }
        ICommand DoNotUseSavedConfig { get; set; }
        string HeaderText { get;set; }
        string Instructions { get;set; }
        string CancelButtonText { get;set; }
        string NoButtonText { get;set; }
        string ConfirmButtonText { get;set; }
    }
}
