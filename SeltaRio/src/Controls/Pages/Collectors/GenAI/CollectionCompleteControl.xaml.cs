/*
 * Closing panel of the GenAI flow: run summary, main menu or quit.
 */
using SeltaRio.Controls.Base;
using SeltaRio.GenAI.CollectionComplete;

namespace SeltaRio.Controls.Pages.Collectors.GenAI
{
    public partial class CollectionCompleteControl : WizardPanelControl, ICollectionCompleteView
    {
        public CollectionCompleteControl()
        {
            InitializeComponent();
        }

        public CollectionCompleteControl(ICollectionCompleteViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
