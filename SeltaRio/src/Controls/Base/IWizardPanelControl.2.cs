using SeltaRio.Models.ViewModels;
using System.Windows.Controls;

namespace SeltaRio.Controls.Base
{
    /// <summary>
    ///     This gets implemented by all WizardPanels
    /// </summary>
    public interface IWizardPanelControl
    {
        /// <summary>
        ///     The ViewModel for the control
        /// </summary>
        public IWizardPanelViewModel ViewModel { get; }

        /// <summary>
        ///     The actual control
        /// </summary>
        public UserControl Control { get; }
    }
}
