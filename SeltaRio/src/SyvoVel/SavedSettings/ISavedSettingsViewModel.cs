/*
 * Backs the wizard panel that asks whether to reuse saved settings. It holds a header and
 * instructions and three commands, to use the saved configuration, to decline it or to cancel,
 * each with its own button text.
 */
using SeltaRio.Models.ViewModels;
using System;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.SavedSettings
{
    /// <summary>
    /// Does not extend INotifyPropertyChanged, so its texts are read as plain properties;
    /// IServerDiscoveryModel.LoadSavedSettings is where saved settings are loaded from disk.
    /// </summary>
    public interface ISavedSettingsViewModel
        : IWizardPanelViewModel,
        IDisposable
    {
        /// <summary>
        /// Gets or sets the cancel button action.
        /// </summary>
        ICommand Cancel { get; set; }

        /// <summary>
        /// Gets or sets the use saved config action.
        /// </summary>
        ICommand UseSavedConfig { get; set; }

        /// <summary>
        /// Gets or sets the do not use saved config action.
        /// </summary>
        ICommand DoNotUseSavedConfig { get; set; }

        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets the instructions.
        /// </summary>
        string Instructions { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the no button text.
        /// </summary>
        string NoButtonText { get; set; }

        /// <summary>
        /// Gets or sets the confirm button text.
        /// </summary>
        string ConfirmButtonText { get; set; }
    }
}
