/*
 * Loads the window's markup and makes the window movable by dragging it with the left mouse
 * button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.ErrorModals
{
    public partial class ContinueInputModal : Window
    {
        public ContinueInputModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Other buttons are skipped because DragMove needs the left button held.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
