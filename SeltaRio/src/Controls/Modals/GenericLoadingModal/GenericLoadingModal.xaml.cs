/*
 * Loads the loading window's markup and lets the user drag the window with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.GenericLoadingModal
{
    public partial class GenericLoadingModal : Window
    {
        public GenericLoadingModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so presses of other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
        #endregion
    }
}
