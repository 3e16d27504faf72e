/*
 * The project-name panel of the server flow (V2); its view model raises Next/Back/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.ProjectName
{
    public interface IProjectNameView : IWizardPanelControl
    {
    }
}
