/*
 * Loads the window's markup and, through a private handler, lets the user drag the window by
 * pressing the left mouse button on it.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ErrorModals
{
    public partial class CommunicationErrorDuringDiscoveryModal : Window
    {
        public CommunicationErrorDuringDiscoveryModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion

    }
}
