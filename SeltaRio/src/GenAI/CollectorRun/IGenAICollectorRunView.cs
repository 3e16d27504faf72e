/*
 * The collector run panel of the GenAI flow; its view model raises Next/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.CollectorRun
{
    public interface IGenAICollectorRunView : IWizardPanelControl
    {
    }
}
