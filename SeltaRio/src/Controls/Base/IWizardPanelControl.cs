/*
 * Wizard panel that exposes its view model and its UserControl.
 */
using SeltaRio.Controls.Base;
using SeltaRio.Models.ViewModels;
using System.Windows.Controls;

namespace SeltaRio.Controls.Base
{
    public interface IWizardPanelControl
    {
        IWizardPanelViewModel ViewModel { get; }

        UserControl Control { get; }
    }
}
