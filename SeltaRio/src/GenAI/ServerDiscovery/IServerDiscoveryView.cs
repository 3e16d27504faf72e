/*
 * The GPU server discovery panel of the GenAI flow; its view model raises Next/Back.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.ServerDiscovery
{
    public interface IServerDiscoveryView : IWizardPanelControl
    {
    }
}
