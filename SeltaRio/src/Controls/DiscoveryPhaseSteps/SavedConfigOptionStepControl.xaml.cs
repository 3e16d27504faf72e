/*
 * Asks whether to start from the saved server list of an earlier run. The newer server flow (V2)
 * hands it its view model; the older one (V1, SavedConfigOptionStepController) sets the
 * DataContext itself.
 */
using SeltaRio.Controls.Base;
using SeltaRio.SyvoVel.SavedSettings;

namespace SeltaRio.Controls.DiscoveryPhaseSteps
{
    public partial class SavedConfigOptionStepControl : WizardPanelControl, ISavedSettingsView
    {
        public SavedConfigOptionStepControl()
        {
            InitializeComponent();
        }

        public SavedConfigOptionStepControl(ISavedSettingsViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
