/*
 * The saved-settings panel of the GenAI flow; its view model raises Next/Back.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.SavedSettings
{
    public interface ISavedSettingsView : IWizardPanelControl
    {
    }
}
