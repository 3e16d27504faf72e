/*
 * The output-option panel of the server flow (V2) is the older flows' output-option page, built
 * with the flow's view model.
 */
using SeltaRio.SyvoVel.UploadOptions;

namespace SeltaRio.Controls.Windows.Collectors.Shared
{
    public partial class LivestreamOptionStepControl : IUploadOptionsView
    {
        public LivestreamOptionStepControl(IUploadOptionsViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
