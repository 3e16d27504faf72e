/*
 * The closing panel of the GenAI flow; its view model raises Next (main menu) and Cancel (quit).
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.CollectionComplete
{
    public interface ICollectionCompleteView : IWizardPanelControl
    {
    }
}
