/*
 * Loads the window's markup and lets the user move the window by dragging it with the left mouse
 * button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class NewVersionAvailableModal : Window
    {
        public NewVersionAvailableModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Right and middle presses are skipped because DragMove needs the left button held
            // down.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
