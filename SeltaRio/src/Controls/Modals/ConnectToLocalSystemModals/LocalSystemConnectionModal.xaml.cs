/*
 * The progress window of the connection to this machine that the older server flow (V1,
 * LocalSystemConnectionController) opens; its view model is LocalSystemConnectionViewModel.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ConnectToLocalSystemModals
{
    public partial class LocalSystemConnectionModal : Window
    {
        public LocalSystemConnectionModal()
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
