/*
 * Panel that asks whether to reuse saved settings. UseSavedConfig and DoNotUseSavedConfig back the
 * yes and no-reset buttons, and a back command plus title, header, instructions and support-link
 * text complete it.
 */
using SeltaRio.Models.ViewModels;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.GenAI.SavedSettings
{
    public interface ISavedSettingsViewModel : IWizardPanelViewModel, INotifyPropertyChanged
    {
        #region Command

        public ICommand UseSavedConfig { get; set; }

        public ICommand DoNotUseSavedConfig { get; set; }

        public ICommand BackButtonAction { get; set; }

        #endregion

        #region Properties

        public string Title { get; set; }

        public string SupportLinkText { get; set; }

        public string HeaderText { get; set; }

        public string InstructionsText { get; set; }

        public string YesButtonText { get; set; }

        public string NoResetButtonText { get; set; }

        public string BackButtonText { get; set; }

        #endregion
    }
}
