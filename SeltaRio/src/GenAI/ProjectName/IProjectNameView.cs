/*
 * The project-name panel of the GenAI flow; its view model raises Next/Back/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.ProjectName
{
    public interface IProjectNameView : IWizardPanelControl
    {
    }
}
