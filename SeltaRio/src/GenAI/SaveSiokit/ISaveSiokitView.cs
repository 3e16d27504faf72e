/*
 * The save-as-SIOKIT panel of the GenAI flow; its view model raises Next/Back/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.SaveSiokit
{
    public interface ISaveSiokitView : IWizardPanelControl
    {
    }
}
