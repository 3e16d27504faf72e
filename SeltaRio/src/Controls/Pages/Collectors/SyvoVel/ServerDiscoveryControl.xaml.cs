/*
 * The server discovery panel: the servers, hypervisors, virtual machines and disks chosen for
 * collection, the buttons that add them, the duration and Start capture. The newer server flow
 * (V2) hands it its view model; the older one (V1, ServerDiscoveryController) sets the
 * DataContext itself.
 */
using SeltaRio.Controls.Base;
using SeltaRio.SyvoVel.ServerDiscovery;

namespace SeltaRio.Controls.Pages.Collectors.SyvoVel
{
    public partial class ServerDiscoveryControl : WizardPanelControl, IServerDiscoveryView
    {
        public ServerDiscoveryControl()
        {
            InitializeComponent();
        }

        public ServerDiscoveryControl(IServerDiscoveryViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
