/*
 * The saved-settings panel of the server flow (V2); its view model raises Next/Back.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.SavedSettings
{
    public interface ISavedSettingsView : IWizardPanelControl
    {
    }
}
