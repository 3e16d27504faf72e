/*
 * Collector run panel of the GenAI flow: progress, counts and the targets being collected.
 */
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.CollectorRun;

namespace SeltaRio.Controls.Pages.Collectors.GenAI
{
    public partial class GenAICollectorRunControl : WizardPanelControl, IGenAICollectorRunView
    {
        public GenAICollectorRunControl()
        {
            InitializeComponent();
        }

        public GenAICollectorRunControl(IGenAICollectorRunViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
