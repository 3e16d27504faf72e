/*
 * Save-as-SIOKIT panel of the GenAI flow: file name and folder of the package.
 */
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.SaveSiokit;

namespace SeltaRio.Controls.Pages.Collectors.GenAI
{
    public partial class SaveSiokitControl : WizardPanelControl, ISaveSiokitView
    {
        public SaveSiokitControl()
        {
            InitializeComponent();
        }

        public SaveSiokitControl(ISaveSiokitViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
