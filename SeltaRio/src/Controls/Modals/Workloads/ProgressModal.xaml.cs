/*
 * Loads the progress window's markup and lets the user move the window by dragging with the left
 * mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.Workloads
{
    public partial class ProgressModal : Window
    {
        public ProgressModal()
        {
            InitializeComponent();
            MouseDown += Window_MouseDown;
        }

        #region BasicWindowFunctions
        public void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Other buttons would make DragMove throw, so only the left one starts a drag.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        #endregion
    }
}
