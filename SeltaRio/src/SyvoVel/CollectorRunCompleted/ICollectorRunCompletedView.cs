/*
 * The closing panel of the server flow (V2); its view model raises Next (main menu) and Cancel (quit).
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.CollectorRunCompleted
{
    public interface ICollectorRunCompletedView : IWizardPanelControl
    {
    }
}
