/*
 * The collector run panel of the server flow (V2); its view model raises Next/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.CollectorRun
{
    public interface ICollectorRunView : IWizardPanelControl
    {
    }
}
