/*
 * Loads the window's markup and lets a left-button drag move the window.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ErrorModals
{
    public partial class ADSearchErrorModal : Window
    {
        public ADSearchErrorModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Skips other buttons, since DragMove works only while the left button is pressed.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
