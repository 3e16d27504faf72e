/*
 * The list of Active Directory servers that failed to connect, each with a retry, opened by the older
 * server flow (V1, ADConnectionErrorsController); its view model is ADConnectionErrorsViewModel.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ConnectViaADModals
{
    public partial class ADConnectionErrorsModal : Window
    {
        public ADConnectionErrorsModal()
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
