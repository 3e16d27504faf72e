/*
 * The vCenter SSL certificate choice (certificate store, certificate files or clear) that the older
 * server flow (V1, EvtetoSslCertificateOptionSelectionController) opens; its view model is
 * EvtetoSslCertificateOptionSelectionViewModel.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ConnectToEvteToModals
{
    public partial class EvteToSslCertificateOptionSelectionModal : Window
    {
        public EvteToSslCertificateOptionSelectionModal()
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
