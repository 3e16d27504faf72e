/*
 * The output-option panel of the server flow (V2); its view model raises Next/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.SyvoVel.UploadOptions
{
    public interface IUploadOptionsView : IWizardPanelControl
    {
    }
}
