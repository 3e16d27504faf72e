/*
 * The save-as-SIOKIT panel of the server flow (V2); its view model raises Next/Back/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.SaveSiokit
{
    public interface ISaveSiokitView : IWizardPanelControl
    {
    }
}
