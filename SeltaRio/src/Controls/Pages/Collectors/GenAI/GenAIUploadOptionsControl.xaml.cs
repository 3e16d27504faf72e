/*
 * Output-option panel of the GenAI flow: upload now or create a package.
 */
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.UploadOptions;

namespace SeltaRio.Controls.Pages.Collectors.GenAI
{
    public partial class GenAIUploadOptionsControl : WizardPanelControl, IGenAIUploadOptionsView
    {
        public GenAIUploadOptionsControl()
        {
            InitializeComponent();
        }

        public GenAIUploadOptionsControl(IGenAIUploadOptionsViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
