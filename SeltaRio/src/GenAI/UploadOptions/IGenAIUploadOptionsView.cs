/*
 * The output-option panel of the GenAI flow; its view model raises Next/Back/Cancel.
 */
using SeltaRio.Controls.Base;

namespace SeltaRio.GenAI.UploadOptions
{
    public interface IGenAIUploadOptionsView : IWizardPanelControl
    {
    }
}
