/*
 * The server discovery panel of the server flow (V2); its view model raises Next/Back.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.ServerDiscovery
{
    public interface IServerDiscoveryView : IWizardPanelControl
    {
    }
}
