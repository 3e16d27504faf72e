/*
 * The progress window of the connections to the servers an Active Directory scan found, opened by
 * the older server flow (V1, ADConnectionsController); its view model is ADConnectionsViewModel.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ConnectViaADModals
{
    public partial class ADConnectionsModal : Window
    {
        public ADConnectionsModal()
        {
            InitializeComponent();
            MouseDown += (sender, e) =>
            {
                if (e.ChangedButton == MouseButton.Left)
                    DragMove();
            };
        }
    }
}
