/*
 * Loads the download window's markup and subscribes its own mouse handler, so pressing the left
 * button anywhere on the window starts moving it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SeltaRio.Controls.Modals.QuitModals
{
    /// <summary>
    /// Interaction logic for DownloadNewVersionModal.xaml
    /// </summary>
    public partial class DownloadNewVersionModal : Window
    {
        public DownloadNewVersionModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove runs until the button is released, moving the window along with the
                // pointer.
                DragMove();
            }
        }
        #endregion
    }
}
