/*
 * Loads the window's markup and lets a left-button press anywhere on the window drag it to a new
 * position.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.QuitModals
{
    public partial class VerifyIgnoreOrQuitModal : Window
    {
        public VerifyIgnoreOrQuitModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left presses start a drag, as DragMove requires.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
