/*
 * The save-as-SIOKIT panel of the server flow (V2) is the shared save-kit page, built with the
 * flow's view model.
 */
using SeltaRio.SyvoVel.SaveSiokit;

namespace SeltaRio.Controls.Pages.Collectors.Shared
{
    public partial class _SaveSioKitControl : ISaveSiokitView
    {
        public _SaveSioKitControl(ISaveSiokitViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
